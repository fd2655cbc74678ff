/*
 * Maps a resource file name to an embedded-resource ImageSource by adding the prefix
 * "MELTAZA.LANLEBEX.Cockpit.Resources.". For example, "logo.png" loads
 * "MELTAZA.LANLEBEX.Cockpit.Resources.logo.png". Null, empty or non-string values give null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Converter
{
	public class ImageSourceFromResourceConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var imageString = value as string;

			if (string.IsNullOrEmpty(imageString))
			{
				return null;
			}
			return ImageSource.FromResource("MELTAZA.LANLEBEX.Cockpit.Resources." + imageString);
		}

		public object ConvertBack(object value, Type targetType, object parameter,
			CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
