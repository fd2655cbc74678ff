/*
 * Formats an OBDevice as the device type and serial number parsed from its Bluetooth name, joined
 * by one space. Values that are not OBDevice give an empty string.
 */
using System;
using System.Globalization;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Parser;

namespace MELTAZA.LANLEBEX.Cockpit.Converter
{
	public class DeviceToProductNameWithSerialNumberConverter : Xamarin.Forms.IValueConverter
	{
		#region IValueConverter Creators

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is OBDevice device)
			{
				var deviceName = BluetoothNameParser.ParseBluetoothName(device.Name);

				return deviceName.DeviceType + " " + deviceName.SerialNumber;
			}
			return string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
