/*
 * Gives the display name for an OBDevice. A non-empty CustomName is used first. Otherwise the
 * device type and serial number parsed from the Bluetooth name are used, and "N/A" when those are
 * empty. Values that are not devices give an empty string.
 */
using System;
using System.Globalization;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Parser;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Converter
{
	public class DeviceCustomNameConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is OBDevice device)
			{
				if (!string.IsNullOrEmpty(device.CustomName))
				{
					return device.CustomName;
				}

				var deviceName = BluetoothNameParser.ParseBluetoothName(device.Name);
				// When parsing returns null, the null-conditional operators turn the result into "
				// ", which Trim empties, so that case falls through to "N/A".
				var result = ((deviceName?.DeviceType.ToString() ?? "") + " " + deviceName?.SerialNumber).Trim();

				if (!string.IsNullOrEmpty(result))
				{
					return result;
				}

				return "N/A";
			}
			else
			{
				return string.Empty;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter,
			CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
