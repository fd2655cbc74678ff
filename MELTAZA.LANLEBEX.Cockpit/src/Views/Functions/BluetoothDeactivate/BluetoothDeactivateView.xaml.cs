/*
 * Content view for the Bluetooth-deactivation screen; its constructor only loads the layout.
 */
namespace MELTAZA.LANLEBEX.Cockpit.Views.Functions.BluetoothDeactivate
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;


    public partial class BluetoothDeactivateView : ContentView
    {
        public BluetoothDeactivateView()
        {
            this.InitializeComponent();
        }
    }
}
