using System;
using System.Globalization;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Converter
{
    /// <summary>
    /// Negates a bool in both directions; anything that is not a bool counts as false.
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
