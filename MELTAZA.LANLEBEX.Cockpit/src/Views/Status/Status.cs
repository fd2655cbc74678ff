/*
 * Builds the status page: it binds a StatusViewModel, sets a translated title, shows a StatusView
 * bound to that view model and hides the back button, then passes info bar detail visibility on to
 * the view model as an inverted flag.
 */
using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Localization;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Status
{
    public class Status : VisibilityReportingCockpitPage
    {
        private readonly StatusViewModel statusViewModel;

        public Status()
        {
            statusViewModel = ViewModelBinder.BindViewModel<StatusViewModel>(this);
            Title = AppTranslate.Translate("nav_status");

            statusViewModel = ViewModelBinder.BindViewModel<StatusViewModel>(this);

            MainContentView = new StatusView { BindingContext = statusViewModel };
            NavigationBar.HideBackButton = true;
           
        }

        public override void InfoBarDetailIsShown(bool isShown)
        {
            base.InfoBarDetailIsShown(isShown);
            // The flag is the inverse, so isShown true sets InfoBarDetailsHidden to false.
            statusViewModel.InfoBarDetailsHidden = !isShown;
        }
    } 
}
