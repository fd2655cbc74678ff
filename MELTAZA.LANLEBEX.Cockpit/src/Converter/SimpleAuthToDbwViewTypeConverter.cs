/*
 * Picks a view-type name for device binding. It gives "SimplePinCode" when the OBDevice supports
 * simple authentication and "PinCode" otherwise. Non-device values give an empty string.
 */
using System;
using System.Globalization;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Converter
{
	public class SimpleAuthToDbwViewTypeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is OBDevice device))
			{
				return string.Empty;
			}

			if (device.SupportsSimpleAuthentication)
			{
				return "SimplePinCode";
			}
			return "PinCode";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
