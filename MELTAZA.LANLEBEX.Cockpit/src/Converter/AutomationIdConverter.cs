/*
 * Builds a UI automation id by joining the serial number parsed from a Bluetooth device name with
 * the string passed as converter parameter, and falls back to a fixed placeholder when either
 * input is not a string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Parser;

namespace MELTAZA.LANLEBEX.Cockpit.Converter
{
    internal class AutomationIdConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string && parameter is string typeAppend)
            {
                // If parsing yields null, the null serial concatenates as empty text, so a
                // parameter "Button" gives "_Button".
                return BluetoothNameParser.ParseBluetoothName((string)value)?.SerialNumber + "_" + typeAppend;
            }
            else
            {
                return "AutomationIdNotSet";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
