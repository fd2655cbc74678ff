/*
 * Hosts the heel height measurement screen as a root page and locks navigation while a measurement
 * runs. The constructor binds HeelHeightViewModel, sets the translated title and busy text, and
 * installs the measurement view and a status bar view. While the page is visible it follows the
 * view model's MeasuringActive flag: when that is true the back button is swallowed, the burger
 * icon is hidden and menu sliding is disabled. Info bar detail visibility is passed back to the
 * view model as its inverse.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Cockpit.Core;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Localization;
using MELTAZA.LANLEBEX.Cockpit.Views.StatusBar;

namespace MELTAZA.LANLEBEX.Cockpit.Views.HeelHeight
{
    public class HeelHeight : CockpitBasicPage
    {
        private readonly HeelHeightViewModel viewModel;

        public HeelHeight()
        {
            viewModel = this.BindViewModel<HeelHeightViewModel>();

            // set title
            Title = AppTranslate.Translate("nav_heelheight");

            // set main view
            MainContentView = new HeelHeightView();
            
            // set status bar content view
            StatusBarContentView = new StatusBarView();
            BusyIndicationText = AppTranslate.Translate("busy_reading");
            
            IsRoot = true;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so no navigation happens; a null
            // view model counts as not measuring.
            if (viewModel?.MeasuringActive ?? false)
            {
                // ignore back button if measuring is active
                return true;
            }
            else
            {
                return base.OnBackButtonPressed();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribing before viewModel.OnAppearing lets a MeasuringActive change raised during
            // that call reach the handler.
            viewModel.PropertyChanged += ViewModelOnPropertyChanged;
            viewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
        }

        private void ViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(HeelHeightViewModel.MeasuringActive))
            {
                SetNavigationEnabled(viewModel.MeasuringActive);
            }
        }

        private void SetNavigationEnabled(bool enabled)
        {
            NavigationBar.HideBurgerIcon = enabled;
            DisableMenuSliding = enabled;
        }

        public override void InfoBarDetailIsShown(bool isShown)
        {
            base.InfoBarDetailIsShown(isShown);
            this.viewModel.InfoBarDetailsHidden = !isShown;
        }
    }
}
