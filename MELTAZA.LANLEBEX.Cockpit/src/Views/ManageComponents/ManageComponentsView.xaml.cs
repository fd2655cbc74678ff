/*
 * Code-behind that turns taps in a component list into calls on the ManageComponentViewModel set
 * as this view's BindingContext. Each handler first checks that the BindingContext is that view
 * model and does nothing if not. Device-specific handlers read the OBDevice from the tapped
 * element's own BindingContext, which is the row's item.
 */
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.ManageComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageComponentsView : ContentView
    {
        public ManageComponentsView()
        {
            InitializeComponent();
        }

        private void ListViewOnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Resetting the selection right away means the list never keeps a highlighted row.
            listView1.SelectedItem = null;
        }

        private void EditModeClicked(object sender, System.EventArgs e)
        {
            if (!(BindingContext is ManageComponentViewModel model)) return;

            // The command is run with no parameter.
            model.EditModeCommand.Execute(null);
        }

        /// <summary>
        /// Executed when a device is pressed
        /// </summary>
        private void ItemClicked(object sender, System.EventArgs e)
        {
            if (!(sender is VisualElement ve)) return;
            // A sender not bound to an OBDevice ends the handler without action.
            if (!(ve.BindingContext is OBDevice device)) return;
            if (!(BindingContext is ManageComponentViewModel model)) return;

            model.DeviceSelected(device);
        }

        /// <summary>
        /// Executed when the delete button of a device is pressed
        /// </summary>
        private async void DeleteItemClicked(object sender, System.EventArgs e)
        {
            if (!(sender is VisualElement ve)) return;
            if (!(ve.BindingContext is OBDevice device)) return;
            if (!(BindingContext is ManageComponentViewModel model)) return;

            // This is an async void event handler, so an exception from DeleteDevice is not passed
            // back to the button that raised the event.
            await model.DeleteDevice(device);
        }

        private void AddItemClicked(object sender, System.EventArgs e)
        {
            if (!(BindingContext is ManageComponentViewModel model)) return;

            model.AddDeviceCommand.Execute(null);
        }
    }
}
