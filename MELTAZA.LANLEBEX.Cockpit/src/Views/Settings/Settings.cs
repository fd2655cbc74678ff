/*
 * Settings root page. The constructor binds a SettingsViewModel to the page, sets a translated
 * title, installs SettingsView as the main content and marks the page as a root.
 */
using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Localization;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Settings
{
    public class Settings : VisibilityReportingCockpitPage
    {
        private readonly SettingsViewModel settingsViewModel;

        public Settings()
        {
            settingsViewModel = ViewModelBinder.BindViewModel<SettingsViewModel>(this);

            Title = AppTranslate.Translate("nav_settings");

            MainContentView = new SettingsView();

            IsRoot = true;
        }

        public override void InfoBarDetailIsShown(bool isShown)
        {
            base.InfoBarDetailIsShown(isShown);
            
            // Hands the inverse of the info-bar detail visibility to the view model after the base
            // handling.
            settingsViewModel.InfoBarDetailsHidden = !isShown;
        }
    }
}
