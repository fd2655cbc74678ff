using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// About the app: its language, the selected device's identity and versions, the licences,
	/// the licence agreement, and for a signed-in user the data privacy terms they agreed to.
	/// </summary>
	public class ImprintInfoViewModel : BasicPageViewModel
	{
		private readonly ISettingsService settingsService;
		private readonly IRegistrationService registrationService;
		private readonly IConsentHandlingService consentHandlingService;
		private readonly IOBNavigationService navigationService;
		private string language;
		private bool canShowDataPrivacy;

		public ImprintInfoViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService, ISettingsService settingsService,
			IRegistrationService registrationService, IConsentHandlingService consentHandlingService, IOBNavigationService navigationService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
			this.settingsService = settingsService;
			this.registrationService = registrationService;
			this.consentHandlingService = consentHandlingService;
			this.navigationService = navigationService;
			ShowLicencesCommand = new RelayCommand(OnShowLicences);
			ShowEulaCommand = new RelayCommand(OnShowEula);
			ShowDataPrivacyCommand = new RelayCommand(OnShowDataPrivacy);
			PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == nameof(SelectedDevice))
				{
					RaisePropertyChanged(nameof(DeviceInfoDisplay));
				}
			};
		}

		/// <summary>
		/// The app's language by its name.
		/// </summary>
		public string Language
		{
			get { return language; }
			private set { Set(ref language, value); }
		}

		/// <summary>
		/// Whether a selected device's information is shown; changes with the selected device.
		/// </summary>
		public bool DeviceInfoDisplay => SelectedDevice?.IsSelected == true;

		/// <summary>
		/// The data privacy terms are the signed-in user's.
		/// </summary>
		public bool CanShowDataPrivacy
		{
			get { return canShowDataPrivacy; }
			private set { Set(ref canShowDataPrivacy, value); }
		}

		public ICommand ShowLicencesCommand { get; }

		public ICommand ShowEulaCommand { get; }

		public ICommand ShowDataPrivacyCommand { get; }

		public override async Task OnAppearing()
		{
			await base.OnAppearing();
			var code = settingsService.SelectedLanguage;
			Language = TranslationService.GetLanguageList().FirstOrDefault(l => l.Key == code).Value ?? code;
			try
			{
				CanShowDataPrivacy = await registrationService.IsLoggedInAsync();
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
			}
		}

		private void OnShowLicences()
		{
			DialogService.ShowCustomDialog("licencesDialog", true);
		}

		private void OnShowEula()
		{
			DialogService.ShowCustomDialog("eulaDialog", true);
		}

		/// <summary>
		/// Shows the user's agreement to the terms of use, where they can also revoke it.
		/// </summary>
		private async void OnShowDataPrivacy()
		{
			if (!CanShowDataPrivacy)
			{
				return;
			}
			try
			{
				var agreement = (await consentHandlingService.GetAgreementsAsync())
					.FirstOrDefault(a => a.AgreementDocumentId == ConsentHandlingService.TERMS_OF_USE_DOCUMENT_ID);
				if (agreement != null)
				{
					await navigationService.NavigateTo("GENERIC_CONSENT_PAGE", agreement);
				}
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
			}
		}
	}
}
