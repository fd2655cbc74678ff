/*
 * Picks the edit-button label. A true value gives the translation of "lbl_manage_done". False,
 * null or a non-bool gives "lbl_manage_edit". The translation service is looked up in SimpleIoc on
 * every call, so it must be registered before binding.
 */
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Converter
{
	class EditModeTextConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var translationService = SimpleIoc.Default.GetInstance<ITranslationService>();

			if (value is bool boolValue && boolValue)
			{
				return translationService.TranslateFromAppDb("lbl_manage_done");
			}
			return translationService.TranslateFromAppDb("lbl_manage_edit");
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
