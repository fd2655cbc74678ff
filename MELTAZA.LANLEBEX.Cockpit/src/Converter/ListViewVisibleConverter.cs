using System;
using System.Collections.ObjectModel;
using System.Globalization;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Converter
{
	public class ListViewVisibleConverter : IValueConverter
	{
		/// <summary>
		/// Convert the specified value, targetType, parameter and culture.
		/// </summary>
		/// <returns>The convert.</returns>
		/// <param name="value">Value.</param>
		/// <param name="targetType">Target type.</param>
		/// <param name="parameter">Parameter.</param>
		/// <param name="culture">Culture.</param>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only an ObservableCollection of devices counts; any other collection type is treated
			// as empty.
			var collection = value as ObservableCollection<OBDevice>;

			var listViewVisible = collection != null && collection.Count > 0;

			// Passing "True" as parameter inverts the result, so the same converter can show an
			// empty-state view when the list is hidden.
			if (parameter is string strParam && strParam == "True")
			{
				return !listViewVisible;
			}

			return listViewVisible;
		}

		/// <summary>
		/// Convert the specified value, targetType, parameter and culture.
		/// </summary>
		/// <returns>The back.</returns>
		/// <param name="value">Value.</param>
		/// <param name="targetType">Target type.</param>
		/// <param name="parameter">Parameter.</param>
		/// <param name="culture">Culture.</param>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
