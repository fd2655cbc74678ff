using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Cockpit.Api;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.StandardControls.Localization;
using MELTAZA.LANLEBEX.Vienna.Core.Services;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// The app usage consent ("APPConsentDialog") asked at the first start: the dialog first tells
	/// what the app records, then shows the consent, which its consent layout binds from here,
	/// with the privacy notice in the app's language.
	/// </summary>
	public class AppUsageConsentViewModel : ConsentLayoutViewModel
	{
		private const string DEFAULT_LANGUAGE = "en";

		private readonly ISystemService systemService;
		private readonly ILocalize localize;
		private bool isConsentVisible;

		public AppUsageConsentViewModel(ISystemService systemService, ITranslationService translationService, ILocalize localize)
		{
			this.systemService = systemService;
			this.localize = localize;
			PageTitle = translationService.TranslateFromAppDb("title_app_usage");
			Title = translationService.TranslateFromAppDb("lbl_app_usage_consent_title");
			Description = translationService.TranslateFromAppDb("lbl_app_usage_consent");
			AcceptConsentText = translationService.TranslateFromAppDb("lbl_app_usage_consent_accept");
			OpenPrivacyNoticeText = translationService.TranslateFromAppDb("lbl_privacy_notice");
			OpenPrivacyNoticeCommand = new RelayCommand(OnOpenPrivacyNotice);
			ChangeConsentVisibilityCommand = new RelayCommand(() => IsConsentVisible = !IsConsentVisible);
		}

		public string PageTitle { get; }

		/// <summary>
		/// False while the dialog tells what the app records, true while it shows the consent.
		/// </summary>
		public bool IsConsentVisible
		{
			get { return isConsentVisible; }
			private set { Set(ref isConsentVisible, value); }
		}

		public ICommand ChangeConsentVisibilityCommand { get; }

		private void OnOpenPrivacyNotice()
		{
			var language = string.IsNullOrEmpty(localize.Language) ? DEFAULT_LANGUAGE : localize.Language;
			systemService.OpenUrlWithBrowser(ApiUrls.BackendBaseUrl + "privacy/" + language);
		}
	}
}
