/*
 * Maps a bool to an opacity for bindings: true gives full opacity 1.0, false gives 0.3.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Converter
{
    /// <summary>
    /// Converter for bool to opacity (1, 0.3) values
    /// </summary>
    public class BoolToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool b)
            {
                return b ? 1.0 : 0.3;

            }
            else
            {
                // Null or non-bool input is treated like false and also yields 0.3.
                return 0.3;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
