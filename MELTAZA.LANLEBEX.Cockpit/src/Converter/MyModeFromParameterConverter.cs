using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Converter
{
	/// <summary>
	/// Picks one mode from the bound list by the zero-based index given as the converter parameter.
	/// </summary>
	public class MyModeFromParameterConverter : IValueConverter
	{
		#region IValueConverter Implementation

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
			if (!(value is IList<IMyMode> myModes))
			{
				return null;
			}

			// Parameters from XAML usually arrive as strings, so the parameter is parsed rather
			// than cast.
			string idString = parameter?.ToString();

			if (!int.TryParse(idString, out int parameterValue))
			{
				return null;
			}

			// Out-of-range or non-numeric indexes give null instead of throwing, e.g. parameter
			// "3" on a three-item list.
			if (parameterValue < 0 || parameterValue >= myModes.Count)
			{
				return null;
			}

			return myModes[parameterValue];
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

		#endregion
	}
}
