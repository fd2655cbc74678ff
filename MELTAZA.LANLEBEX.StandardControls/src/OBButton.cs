/*
 * Sets the corporate button look in the constructor: green background, white text, square corners,
 * and the button font size and family. The property-change override then keeps Opacity in step
 * with IsEnabled.
 */
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    /// <summary>
    /// Button in the corporate look: white bold text on green, square corners, faded while
    /// disabled.
    /// </summary>
    public class OBButton : Button
    {
        public OBButton()
        {
            BackgroundColor = OBCorporateStandards.OboGreen;
            TextColor = OBCorporateStandards.OboWhite;
            CornerRadius = 0;
            FontSize = OBCorporateStandards.DefaultButtonFontSize;
            FontFamily = Helper.OnPlatform(OBCorporateStandards.DefaultButtonFontFamilyiOs, OBCorporateStandards.DefaultButtonFontFamily, OBCorporateStandards.DefaultButtonFontFamily);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only IsEnabled changes touch Opacity, so a disabled button shows at 0.4 and goes
            // back to 1.0 when enabled again; an Opacity set by hand is overwritten at the next
            // change.
            if (propertyName == IsEnabledProperty.PropertyName)
            {
                Opacity = IsEnabled ? OBCorporateStandards.EnabledStateOpacity : OBCorporateStandards.DisabledStateOpacity;
            }
        }
    }
}
