/*
 * Returns the part of a name after its last underscore, so "ABC_DEF_123" gives "123". Names with
 * no underscore, or ending in one, come back whole. Null, empty or non-string values give an empty
 * string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Converter
{
	class ManagedComponentSerialNumberConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is string name))
			{
				return string.Empty;
			}

			if (string.IsNullOrEmpty(name))
			{
				return string.Empty;
			}

			if (name.Contains("_"))
			{
				var position = name.LastIndexOf("_", System.StringComparison.CurrentCulture);
				if (position >= 0 && position < name.Length - 1)
				{
					return name.Remove(0, position + 1);
				}
			}
			return name;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
