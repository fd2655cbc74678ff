/*
 * Builds a FormattedString from the translated text "lbl_wizard_show_serialno". The text is split
 * at its "{0}" placeholder and the device serial number is put in bold between the parts. Every
 * span copies colour, font family and size from a paragraph-type OBLabel. ProsthesisSerialNumber
 * shortens the serial to the part after its last underscore.
 */
using System;
using System.Globalization;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using Xamarin.Forms;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.StandardControls;

namespace MELTAZA.LANLEBEX.Cockpit.Converter
{
	public class DeviceBindingWizardSerialNumberBodyTextConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var translationService = SimpleIoc.Default.GetInstance<ITranslationService>();

			var deviceSerialNumber = value as string;
			if (string.IsNullOrEmpty(deviceSerialNumber))
			{
				deviceSerialNumber = string.Empty;
			}

			var translation = translationService.TranslateFromAppDb("lbl_wizard_show_serialno");
			// Index 1 is read below, so the translation must contain "{0}". Parts [0] and [1]
			// become the text before and after the bold serial.
			var translationParts = translation.Split(new[] { "{0}" }, System.StringSplitOptions.None);
			var resultString = new FormattedString();

			// The label is never shown; it is created only to read the paragraph colour, font
			// family and size for the spans.
			var obLabel = new OBLabel
			{
				Type = OBLabel.LabelType.Paragraph
			};

			resultString.Spans.Add(new Span { Text = translationParts[0], ForegroundColor = obLabel.TextColor, FontFamily = obLabel.FontFamily, FontSize = obLabel.FontSize });
			resultString.Spans.Add(
				new Span
				{
					Text = ProsthesisSerialNumber(deviceSerialNumber),
					ForegroundColor = obLabel.TextColor,
					FontSize = obLabel.FontSize,
					FontFamily = obLabel.FontFamily,
					FontAttributes = FontAttributes.Bold
				});
			resultString.Spans.Add(new Span { Text = translationParts[1], ForegroundColor = obLabel.TextColor, FontFamily = obLabel.FontFamily, FontSize = obLabel.FontSize });

			return resultString;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// For example, "ABC_12345" becomes "12345". A value without an underscore, or one ending
		/// in one such as "ABC_", is returned unchanged, and null or empty gives "".
		/// </summary>
		private string ProsthesisSerialNumber(string completeSerialNo)
		{
			if (string.IsNullOrEmpty(completeSerialNo))
			{
				return "";
			}

			if (completeSerialNo.Contains("_"))
			{
				var position = completeSerialNo.LastIndexOf("_", System.StringComparison.CurrentCulture);
				if (position >= 0 && position < completeSerialNo.Length - 1)
				{
					return completeSerialNo.Remove(0, position + 1);
				}
			}
			return completeSerialNo;
		}
	}
}
