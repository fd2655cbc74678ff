using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Views.StatusBar
{
    /// <summary>
    /// The bar at the foot of the device pages: the connection state, turning while the app
    /// connects, and the battery level, bound to the page's view model.
    /// </summary>
    public class StatusBarView : ContentView
    {
        public StatusBarView()
        {
            var connectionImage = new SpinnerImage { WidthRequest = 24, HeightRequest = 24 };
            connectionImage.SetBinding(Image.SourceProperty, "ConnectionState", converter: new ConnectionStateToImageConverter());
            foreach (var connecting in new[] { BluetoothState.Authorizing, BluetoothState.FoundDevices })
            {
                var trigger = new DataTrigger(typeof(SpinnerImage)) { Binding = new Binding("ConnectionState"), Value = connecting };
                trigger.Setters.Add(new Setter { Property = SpinnerImage.AnimateProperty, Value = true });
                connectionImage.Triggers.Add(trigger);
            }

            var batteryImage = new Image { WidthRequest = 24, HeightRequest = 24 };
            batteryImage.SetBinding(Image.SourceProperty, "BatteryPercentage", converter: new BatteryLevelToImageConverter());

            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                Padding = new Thickness(10, 4),
                Children = { connectionImage, batteryImage }
            };
        }
    }
}
