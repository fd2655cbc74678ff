/*
 * Hosts the Bluetooth-deactivation screen. The constructor binds a BluetoothDeactivateViewModel
 * and sets the main view and the status bar view. The two overrides pass page events to that view
 * model, reading it from BindingContext on each call.
 */
using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Controls;
using MELTAZA.LANLEBEX.Cockpit.Views.StatusBar;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Functions.BluetoothDeactivate
{
    class BluetoothDeactivate : CockpitBasicPage
    {
        public BluetoothDeactivate()
        {
            this.BindViewModel<BluetoothDeactivateViewModel>();

            this.MainContentView = new BluetoothDeactivateView();
            this.StatusBarContentView = new StatusBarView();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // If BindingContext is null or of another type, the call ends here without error.
            if (!(this.BindingContext is BluetoothDeactivateViewModel viewModel))
            {
                return;
            }

            viewModel.OnAppearing();
        }
        public override void InfoBarDetailIsShown(bool isShown)
        {
            base.InfoBarDetailIsShown(isShown);
            var viewModel = this.BindingContext as BluetoothDeactivateViewModel;
            if (viewModel == null)
            {
                return;
            }
            viewModel.InfoBarDetailsHidden = !isShown;
        }
    }
}
