using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Cockpit.Api;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Vienna.Core.Services;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// The help page: the instructions for use, in the app's language, as a PDF file from the
	/// app's web host. The page's status bar shows the device state of the base.
	/// </summary>
	public class HelpViewModel : BasicPageViewModel
	{
		private const string DEFAULT_LANGUAGE = "en";

		private readonly ISystemService systemService;
		private readonly ISettingsService settingsService;

		public HelpViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService, ISystemService systemService, ISettingsService settingsService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
			this.systemService = systemService;
			this.settingsService = settingsService;
			DownloadCommand = new RelayCommand(OnDownload);
		}

		/// <summary>
		/// Opens the file in the browser, which downloads it.
		/// </summary>
		public ICommand DownloadCommand { get; }

		private void OnDownload()
		{
			var language = string.IsNullOrEmpty(settingsService.SelectedLanguage) ? DEFAULT_LANGUAGE : settingsService.SelectedLanguage;
			systemService.OpenUrlWithBrowser(ApiUrls.BackendBaseUrl + "help/" + language + ".pdf");
		}
	}
}
