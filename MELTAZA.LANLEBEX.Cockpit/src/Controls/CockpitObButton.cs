/*
 * Button whose background, text colour, border and font weight come from a CockpitButtonType. Font
 * size, font family and a zero corner radius are fixed in the constructor from
 * OBCorporateStandards. The change callback of the bindable ButtonType property reapplies the type
 * visuals. An OnPropertyChanged override adds enabled-state styling on top of them.
 */
using MELTAZA.LANLEBEX.StandardControls;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Controls
{
	public class CockpitObButton : Button
	{
		const string LIGHT_GREY = "#F4F4F4";

		/// <summary>
		/// The default is CockpitButtonType.Default with TwoWay binding. The change callback only
		/// runs when the value actually changes, so the constructor applies the default visuals
		/// itself.
		/// </summary>
		public static readonly BindableProperty ButtonTypeProperty = BindableProperty.Create(
			nameof(ButtonType), typeof(CockpitButtonType), typeof(CockpitObButton), CockpitButtonType.Default, BindingMode.TwoWay, propertyChanged: OnButtonTypeChanged);

		public CockpitObButton()
		{
			CornerRadius = 0;
			FontSize = OBCorporateStandards.DefaultButtonFontSize;
			FontFamily = Helper.OnPlatform(OBCorporateStandards.DefaultButtonFontFamilyiOs, OBCorporateStandards.DefaultButtonFontFamily,
				OBCorporateStandards.DefaultButtonFontFamily);
			SetButtonTypeVisuals(ButtonType);
		}

		public CockpitButtonType ButtonType
		{
			get => (CockpitButtonType)GetValue(ButtonTypeProperty);
			set => SetValue(ButtonTypeProperty, value);
		}

		/// <summary>
		/// There is no default case, so a type missing from the switch leaves the current visuals
		/// as they are.
		/// </summary>
		private void SetButtonTypeVisuals(CockpitButtonType buttonType)
		{
			switch (buttonType)
			{
				case CockpitButtonType.Default:
					BackgroundColor = OBCorporateStandards.OboGreen;
					TextColor = OBCorporateStandards.OboWhite;
					FontAttributes = FontAttributes.Bold;
					BorderWidth = 0;
					break;
				case CockpitButtonType.GreenBorder:
					BackgroundColor = OBCorporateStandards.OboWhite;
					TextColor = OBCorporateStandards.OboBlack;
					BorderColor = OBCorporateStandards.OboGreen;
					BorderWidth = 1;
					FontAttributes = FontAttributes.None;
					break;
				case CockpitButtonType.Grey:
					BackgroundColor = Color.FromHex(LIGHT_GREY);
					TextColor = OBCorporateStandards.OboBlack;
					BorderWidth = 0;
					FontAttributes = FontAttributes.None;
					break;
			}
		}

		private static void OnButtonTypeChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			var button = (CockpitObButton)bindable;
			var newButtonType = (CockpitButtonType)newvalue;

			button.SetButtonTypeVisuals(newButtonType);
		}


		/// <summary>
		/// Runs for every property change, but only IsEnabled triggers the enabled-state styling.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			if (propertyName == nameof(IsEnabled))
			{
				SetIsEnabledVisuals(ButtonType, IsEnabled);
			}
		}

		/// <summary>
		/// Default buttons show their state through opacity. GreenBorder and Grey buttons switch
		/// their border between green (enabled) and light grey (disabled).
		/// </summary>
		private void SetIsEnabledVisuals(CockpitButtonType buttonType, bool isEnabled)
		{
			switch (buttonType)
			{
				case CockpitButtonType.Default:
					Opacity = IsEnabled ? OBCorporateStandards.EnabledStateOpacity : OBCorporateStandards.DisabledStateOpacity;
					break;
				case CockpitButtonType.GreenBorder:
				case CockpitButtonType.Grey:
					BorderColor = isEnabled ? OBCorporateStandards.OboGreen : Color.FromHex(LIGHT_GREY);
					break;
			}
		}
	}
}
