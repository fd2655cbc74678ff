using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Cockpit.Api;
using MELTAZA.LANLEBEX.Cockpit.Api.DeviceDataService;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Vienna.Core.Services;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel.DeviceBindingWizard
{
	/// <summary>
	/// The device binding wizard: the user prepares the device, picks it from the scan, checks
	/// its serial number and, when signed in, registers it online with the consent to upload its
	/// data; then the app connects to it with its PIN, loads its configuration and makes it the
	/// active device. A refused connection or registration ends in the failure page, from where
	/// the user tries again. The scan's events come on the main thread.
	/// </summary>
	public class DbwViewModel : ViewModelBase
	{
		private const string DEFAULT_LANGUAGE = "en";
		private const string COMPATIBILITY_LIST_FILE_NAME = "cockpit_prosthesis_compatibility_list.json";

		private readonly ICockpitBluetoothService bluetoothService;
		private readonly ICockpitDeviceService deviceService;
		private readonly IDeviceCompatibilityService compatibilityService;
		private readonly IRegistrationService registrationService;
		private readonly IDeviceDataService deviceDataService;
		private readonly ISettingsService settingsService;
		private readonly ITranslationService translationService;
		private readonly IOBNavigationService navigationService;
		private readonly ISystemService systemService;
		private readonly IDeviceInformationService deviceInformationService;
		private readonly DbwListViewProgressIndicator progressIndicator = new DbwListViewProgressIndicator();

		private DbwPage activePage;
		private bool busy;
		private bool infoBarDetailsHidden;
		private ObservableCollection<object> listViewItems = new ObservableCollection<object>();
		private OBDevice selectedDevice;
		private bool compatibilityLinkShown;
		private ConsentLayoutViewModel consentLayoutViewModel;
		private bool registerOnline;
		private string pinCode;
		private double loadingProgress;

		public DbwViewModel(ICockpitBluetoothService bluetoothService, ICockpitDeviceService deviceService, IDeviceCompatibilityService compatibilityService,
			IRegistrationService registrationService, IDeviceDataService deviceDataService, ISettingsService settingsService,
			ITranslationService translationService, IOBNavigationService navigationService, ISystemService systemService,
			IDeviceInformationService deviceInformationService)
		{
			this.bluetoothService = bluetoothService;
			this.deviceService = deviceService;
			this.compatibilityService = compatibilityService;
			this.registrationService = registrationService;
			this.deviceDataService = deviceDataService;
			this.settingsService = settingsService;
			this.translationService = translationService;
			this.navigationService = navigationService;
			this.systemService = systemService;
			this.deviceInformationService = deviceInformationService;
			Title = translationService.TranslateFromAppDb("title_dbw_device_setup");
			NextCommand = new RelayCommand<string>(OnNext);
			CancelWizardCommand = new RelayCommand(OnCancelWizard);
			RegisterCommand = new RelayCommand(OnRegister);
			ConnectCommand = new RelayCommand(OnConnect);
			WizardCompleteCommand = new RelayCommand(OnWizardComplete);
			OpenCompatibilityUrlCommand = new RelayCommand(OnOpenCompatibilityUrl);
			bluetoothService.DeviceDiscovered += BluetoothServiceOnDeviceDiscovered;
			bluetoothService.DeviceScanFinished += BluetoothServiceOnDeviceScanFinished;
		}

		/// <summary>
		/// Raised when the page changes; the page shows <see cref="Title"/> then.
		/// </summary>
		public event EventHandler NavigationBarTitleChanged;

		public string Title { get; }

		public DbwPage ActivePage
		{
			get { return activePage; }
			private set
			{
				Set(ref activePage, value);
				NavigationBarTitleChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public bool ViewEnabled => !busy;

		/// <summary>
		/// Set by the page: true while the info bar's details are collapsed.
		/// </summary>
		public bool InfoBarDetailsHidden
		{
			get { return infoBarDetailsHidden; }
			set { Set(ref infoBarDetailsHidden, value); }
		}

		#region Device list

		/// <summary>
		/// The devices the scan found, followed by the scanning indicator while it runs.
		/// </summary>
		public ObservableCollection<object> ListViewItems
		{
			get { return listViewItems; }
			private set { Set(ref listViewItems, value); }
		}

		/// <summary>
		/// Choosing a device from the list ends the scan and shows its serial number.
		/// </summary>
		public OBDevice SelectedDevice
		{
			get { return selectedDevice; }
			set
			{
				if (Set(ref selectedDevice, value) && value != null && ActivePage == DbwPage.DeviceList)
				{
					bluetoothService.CancelDeviceScan();
					ShowSerialNumber();
				}
			}
		}

		/// <summary>
		/// Shown after a device turned out not to work with the app.
		/// </summary>
		public bool CompatibilityLinkShown
		{
			get { return compatibilityLinkShown; }
			private set { Set(ref compatibilityLinkShown, value); }
		}

		public ICommand OpenCompatibilityUrlCommand { get; }

		#endregion

		#region Serial number and registration

		/// <summary>
		/// The serial number to check, and the consent to upload the device's data when the user
		/// is signed in.
		/// </summary>
		public ConsentLayoutViewModel ConsentLayoutViewModel
		{
			get { return consentLayoutViewModel; }
			private set
			{
				if (consentLayoutViewModel != null)
				{
					consentLayoutViewModel.PropertyChanged -= ConsentLayoutViewModelOnPropertyChanged;
				}
				Set(ref consentLayoutViewModel, value);
				value.PropertyChanged += ConsentLayoutViewModelOnPropertyChanged;
				RaisePropertyChanged(nameof(UserHasAgreed));
			}
		}

		public bool UserHasAgreed => ConsentLayoutViewModel?.IsConsentAccepted == true;

		/// <summary>
		/// Registers the device online when the user is signed in, then asks for its PIN.
		/// </summary>
		public ICommand RegisterCommand { get; }

		#endregion

		#region Connection

		public string PinCode
		{
			get { return pinCode; }
			set { Set(ref pinCode, value); }
		}

		/// <summary>
		/// Connects with the PIN, loads the device's configuration and makes it the active device.
		/// </summary>
		public ICommand ConnectCommand { get; }

		/// <summary>
		/// From 0 to 1 while the configuration loads.
		/// </summary>
		public double LoadingProgress
		{
			get { return loadingProgress; }
			private set { Set(ref loadingProgress, value); }
		}

		public ICommand WizardCompleteCommand { get; }

		#endregion

		/// <summary>
		/// Goes to the page named by the parameter; the device list starts a scan.
		/// </summary>
		public ICommand NextCommand { get; }

		public ICommand CancelWizardCommand { get; }

		/// <summary>
		/// The wizard starts anew each time its page appears.
		/// </summary>
		public void OnAppearing()
		{
			SetBusy(false);
			selectedDevice = null;
			PinCode = null;
			LoadingProgress = 0;
			CompatibilityLinkShown = false;
			ListViewItems = new ObservableCollection<object>();
			ActivePage = DbwPage.Preperation;
		}

		public void OnDisappearing()
		{
			bluetoothService.CancelDeviceScan();
		}

		private void OnNext(string page)
		{
			var nextPage = (DbwPage)Enum.Parse(typeof(DbwPage), page);
			if (nextPage == DbwPage.DeviceList)
			{
				StartScan();
			}
			else if (nextPage == DbwPage.SerialNumber)
			{
				ShowSerialNumber();
			}
			else
			{
				ActivePage = nextPage;
			}
		}

		private void StartScan()
		{
			selectedDevice = null;
			RaisePropertyChanged(nameof(SelectedDevice));
			ListViewItems = new ObservableCollection<object> { progressIndicator };
			ActivePage = DbwPage.DeviceList;
			bluetoothService.ScanForDevices();
		}

		private void BluetoothServiceOnDeviceDiscovered(object sender, OBDevice device)
		{
			if (ActivePage == DbwPage.DeviceList)
			{
				var indicatorIndex = ListViewItems.IndexOf(progressIndicator);
				ListViewItems.Insert(indicatorIndex < 0 ? ListViewItems.Count : indicatorIndex, device);
			}
		}

		private void BluetoothServiceOnDeviceScanFinished(object sender, List<OBDevice> devices)
		{
			ListViewItems.Remove(progressIndicator);
		}

		/// <summary>
		/// The consent's text is the device data service's, in the app's language.
		/// </summary>
		private async void ShowSerialNumber()
		{
			var device = SelectedDevice;
			SetBusy(true);
			string consentText = null;
			try
			{
				registerOnline = await registrationService.IsLoggedInAsync();
				if (registerOnline)
				{
					var language = string.IsNullOrEmpty(settingsService.SelectedLanguage) ? DEFAULT_LANGUAGE : settingsService.SelectedLanguage;
					consentText = await deviceDataService.GetConsentForLanguageAsync(language);
				}
			}
			catch (Exception e)
			{
				TrackException(e);
			}
			SetBusy(false);
			ConsentLayoutViewModel = new ConsentLayoutViewModel
			{
				Title = device.UneDeviceType + " " + device.SerialNumber,
				Description = string.Format(translationService.TranslateFromAppDb("lbl_wizard_show_serialno"), device.SerialNumber),
				AcceptConsentText = consentText ?? translationService.TranslateFromAppDb("lbl_wizard_confirm_serialno")
			};
			ActivePage = DbwPage.SerialNumber;
		}

		private async void OnRegister()
		{
			if (!UserHasAgreed || busy)
			{
				return;
			}
			var registered = !registerOnline;
			SetBusy(true);
			try
			{
				registered = registered || await deviceDataService.AcceptConsentAsync();
			}
			catch (Exception e)
			{
				TrackException(e);
			}
			SetBusy(false);
			PinCode = null;
			ActivePage = !registered ? DbwPage.RegistrationFailed
				: SelectedDevice.SupportsSimpleAuthentication ? DbwPage.SimplePinCode : DbwPage.PinCode;
		}

		/// <summary>
		/// A device without simple authentication pairs through the phone, which asks for the
		/// PIN itself.
		/// </summary>
		private async void OnConnect()
		{
			var device = SelectedDevice;
			var pinPage = ActivePage;
			if (busy || device == null)
			{
				return;
			}
			SetBusy(true);
			var connected = false;
			try
			{
				connected = await bluetoothService.ConnectDeviceAsync(device, device.SupportsSimpleAuthentication ? PinCode : null);
			}
			catch (Exception e)
			{
				TrackException(e);
			}
			SetBusy(false);
			if (ActivePage != pinPage)
			{
				return;
			}
			if (!connected)
			{
				ActivePage = DbwPage.RegistrationFailed;
				return;
			}
			await LoadDeviceAsync(device);
		}

		/// <summary>
		/// A device that does not work with the app is let go, and the device list shows where to
		/// find which devices do.
		/// </summary>
		private async Task LoadDeviceAsync(OBDevice device)
		{
			LoadingProgress = 0;
			ActivePage = DbwPage.LoadingData;
			try
			{
				await bluetoothService.LoadDeviceConfigurationAsync(device, progress => LoadingProgress = progress);
				if (ActivePage != DbwPage.LoadingData)
				{
					return;
				}
				if (!await compatibilityService.IsDeviceCompatibleAsync(device))
				{
					await bluetoothService.DisconnectDeviceAsync();
					CompatibilityLinkShown = true;
					StartScan();
					return;
				}
				await deviceService.SetActiveDeviceAsync(device);
				ActivePage = DbwPage.Finished;
			}
			catch (Exception e)
			{
				TrackException(e);
				await bluetoothService.DisconnectDeviceAsync();
				ActivePage = DbwPage.RegistrationFailed;
			}
		}

		private void OnWizardComplete()
		{
			navigationService.NavigateTo("MYMODES_PAGE");
		}

		/// <summary>
		/// The link the wizard opened is closed, and the selected device, if any, is connected
		/// again: the wizard's connection took its link.
		/// </summary>
		private async void OnCancelWizard()
		{
			bluetoothService.CancelDeviceScan();
			ActivePage = DbwPage.Preperation;
			try
			{
				await navigationService.GoBack();
				var selected = await deviceService.GetSelectedDevice(forceLoadingFromDb: false);
				if (selected == null)
				{
					await bluetoothService.DisconnectDeviceAsync();
				}
				else if (bluetoothService.ConnectedDevice?.Address != selected.Address && !selected.DeepSleepMode)
				{
					await deviceService.SetActiveDeviceAsync(selected);
				}
			}
			catch (Exception e)
			{
				TrackException(e);
			}
		}

		private void OnOpenCompatibilityUrl()
		{
			systemService.OpenUrlWithBrowser(string.Format(ApiUrls.DeviceCompatibilityListBaseUrlTemplate, deviceInformationService.Version) + COMPATIBILITY_LIST_FILE_NAME);
		}

		private void ConsentLayoutViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ConsentLayoutViewModel.IsConsentAccepted))
			{
				RaisePropertyChanged(nameof(UserHasAgreed));
			}
		}

		private void SetBusy(bool value)
		{
			if (busy != value)
			{
				busy = value;
				RaisePropertyChanged(nameof(ViewEnabled));
			}
		}

		private static void TrackException(Exception e)
		{
			UserMetrics.TrackException(e, new Dictionary<string, string> { { "async-void", nameof(DbwViewModel) } });
		}
	}
}
