/*
 * Turns a device list into an opacity for the device bar. An IList<OBDevice> with two or more
 * entries gives 1.0. Anything else, including null, gives 0.0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;

namespace MELTAZA.LANLEBEX.Cockpit.Converter
{
	public class DeviceBarOpacityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is IList<OBDevice> devices && devices.Count >= 2)
			{
				return 1.0;
			}
			return 0.0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
