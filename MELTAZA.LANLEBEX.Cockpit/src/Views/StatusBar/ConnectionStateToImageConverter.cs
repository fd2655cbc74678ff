/*
 * Value converter that maps a BluetoothState to a status-bar icon. Authorized shows connected,
 * Authorizing or FoundDevices show a spinner, and every other state shows disconnected. Each call
 * loads the image from the assembly resources again.
 */
using System;
using System.Globalization;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.StandardControls;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Views.StatusBar
{
	public class ConnectionStateToImageConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The value must be a BluetoothState, or the cast throws.
			BluetoothState bt = (BluetoothState)value;

			if (bt == BluetoothState.Authorized) {
				return Helper.GetImageSourceFromAssembly("Resources.ic_status_connected.png", typeof(App));
			}
			else  if (bt == BluetoothState.Authorizing || bt == BluetoothState.FoundDevices)
    {
				return Helper.GetImageSourceFromAssembly("Resources.ic_status_connecting_spinner.png", typeof(App));
			}
			else {
                return Helper.GetImageSourceFromAssembly("Resources.ic_status_disconnected.png", typeof(App));
			}
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
