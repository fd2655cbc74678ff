/*
 * Sets up the root page for managing components: it binds a view model to the page, sets a
 * translated title and a content view, then passes the page's appearing, disappearing and info-bar
 * events on to that view model.
 */
using Xamarin.Forms;
using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Localization;

namespace MELTAZA.LANLEBEX.Cockpit.Views.ManageComponents
{
    public class ManageComponents : CockpitBasicPage
    {
        private readonly ManageComponentViewModel manageComponentViewModel;

        public ManageComponents() : base()
        {
            // The bound view model is kept here so the lifecycle overrides below can reach it.
            manageComponentViewModel = ViewModelBinder.BindViewModel<ManageComponentViewModel>(this);
            this.Title = AppTranslate.Translate("nav_manage");
            this.MainContentView = new ManageComponentsView();
            this.IsRoot = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            manageComponentViewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            manageComponentViewModel.OnDisappearing();
        }

        public override void InfoBarDetailIsShown(bool isShown)
        {
            base.InfoBarDetailIsShown(isShown);
            // Negated because the view model stores whether details are hidden, while this
            // callback reports whether they are shown.
            manageComponentViewModel.InfoBarDetailsHidden = !isShown;
        }
    }
}
