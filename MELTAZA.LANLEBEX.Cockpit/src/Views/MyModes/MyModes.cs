/*
 * Root page that gets its view model from ViewModelBinder, makes it the content view's binding
 * context, and relays appearance and info-bar detail visibility to it.
 */
using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;

namespace MELTAZA.LANLEBEX.Cockpit.Views.MyModes
{
    public class MyModes : CockpitBasicPage
    {
        private readonly MyModesViewModel mymodesViewModel;

        public MyModes()
        {
            IsRoot = true;
            DeepSleepModeSupport = true;
            Title = string.Empty;
           
            mymodesViewModel = ViewModelBinder.BindViewModel<MyModesViewModel>(this);
            var contentView = new MyModesView() { BindingContext = mymodesViewModel };

            this.MainContentView = contentView;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Called after the base handler, so the base page's appearing logic runs first.
            mymodesViewModel.OnAppearing();
        }

        public override void InfoBarDetailIsShown(bool isShown)
        {
            base.InfoBarDetailIsShown(isShown);
            // The view model stores the inverse flag, so isShown true sets InfoBarDetailsHidden
            // false.
            mymodesViewModel.InfoBarDetailsHidden = !isShown;
        }
    }
}
