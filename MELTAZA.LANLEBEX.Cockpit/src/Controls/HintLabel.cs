using Syncfusion.XForms.TextInputLayout;
using MELTAZA.LANLEBEX.StandardControls;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Controls
{
    /// <summary>
    /// This is a hint label that can be used to display on top of entry fields to indicate mandatory fields.
    /// </summary>
    /// <seealso cref="Xamarin.Forms.Label" />
    public class HintLabel: Label
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HintLabel"/> class.
        /// </summary>
        public HintLabel()
        {
            // Set as local values in the constructor, so attributes given on the element in XAML
            // override them.
            VerticalTextAlignment = TextAlignment.Center;
            HorizontalTextAlignment = TextAlignment.Start;
            // The iOS family name is passed first; the default family fills both remaining
            // arguments.
            FontFamily = Helper.OnPlatform(OBCorporateStandards.DetailTextHeadlineFontFamilyIOS, OBCorporateStandards.DetailTextHeadlineFontFamily, OBCorporateStandards.DetailTextHeadlineFontFamily);
            FontSize = OBCorporateStandards.DetailTextHeadlineFontSize;
            TextColor = Color.FromHex(OBCorporateStandards.BodyTextHeadlineTextColorHex);
        }
    }
}
