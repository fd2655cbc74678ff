/*
 * Converts a nullable bool for binding, with null becoming false. A string parameter that parses
 * as true, such as "True", inverts a non-null result.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Converter
{
  public class NullableBoolConverter : IValueConverter
  {
    public object Convert(object nullableBoolValue, Type targetType, object useInverse, CultureInfo culture)
    {
      var value = nullableBoolValue as bool?;
      if (!value.HasValue)
      {
        return false;
      }

      bool _inverse = false;
      if (useInverse != null && useInverse is string)
      {
        // An unparseable string leaves _inverse false, because TryParse sets its out value to
        // false on failure.
        Boolean.TryParse((string)useInverse, out _inverse);
      }

      return !_inverse ? value : !value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
  }
}
