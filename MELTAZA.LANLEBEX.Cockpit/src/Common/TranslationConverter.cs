/*
 * One-way binding converter that translates a non-empty string key through AppTranslate.Translate;
 * null, empty or non-string values become an empty string, and ConvertBack throws
 * NotSupportedException.
 */
using System;
using System.Globalization;
using MELTAZA.LANLEBEX.Cockpit.Localization;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Common
{
    public class TranslationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!string.IsNullOrEmpty(value as string))
            {
                return AppTranslate.Translate((string)value);
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
