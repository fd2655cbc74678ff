/*
 * The constructor clears the background and applies the default colour and the bold button font.
 * Afterwards, the change callbacks of ColorStyle and FontStyle rewrite TextColor and FontFamily
 * from the palette and the corporate fonts. TextAlignment, Tag and ParentScrollEventListener are
 * only held here, with nothing in this class reading them.
 */
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    /// <summary>
    /// Button drawn as text only, its colour taken from the palette through ColorStyle.
    /// </summary>
    public class OBTextButton : Button
    {
        public enum ObTextButtonFontStyle
        {
            Default,
            Georgia
        }

        /// <summary>
        /// Each new ColorStyle goes through GetColorByObColor, so a TextColor set directly is
        /// overwritten at the next ColorStyle change.
        /// </summary>
        public static readonly BindableProperty ColorStyleProperty = BindableProperty.Create(nameof(ColorStyle), typeof(OBColor), typeof(OBTextButton), OBColor.Primary,
            propertyChanged: (bindable, oldValue, newValue) => ((OBTextButton)bindable).TextColor = OBCorporateStandards.GetColorByObColor((OBColor)newValue));

        public static readonly BindableProperty TextAlignmentProperty = BindableProperty.Create(nameof(TextAlignment), typeof(OBTextAlignment), typeof(OBTextButton), OBTextAlignment.Center);

        /// <summary>
        /// Georgia picks the headline family and every other value picks the bold Arial name;
        /// unlike in OBButton, there is no separate iOS name.
        /// </summary>
        public static readonly BindableProperty FontStyleProperty = BindableProperty.Create(nameof(FontStyle), typeof(ObTextButtonFontStyle), typeof(OBTextButton), ObTextButtonFontStyle.Default,
            propertyChanged: (bindable, oldValue, newValue) => ((OBTextButton)bindable).FontFamily = (ObTextButtonFontStyle)newValue == ObTextButtonFontStyle.Georgia
                ? OBCorporateStandards.DefaultHeadlineFontFamily
                : OBCorporateStandards.DefaultButtonFontFamily);

        public OBTextButton()
        {
            // The defaults raise no change, so their looks are applied here.
            BackgroundColor = Color.Transparent;
            TextColor = OBCorporateStandards.GetColorByObColor(ColorStyle);
            FontFamily = OBCorporateStandards.DefaultButtonFontFamily;
            FontSize = OBCorporateStandards.DefaultButtonFontSize;
        }

        /// <summary>
        /// Lets XAML give a name or a number: ColorStyle="Link" and ColorStyle="7" both give Lime,
        /// while "Secondary" gives Grey, drawn in OboGrey.
        /// </summary>
        [TypeConverter(typeof(OBColorTypeConverter))]
        public OBColor ColorStyle
        {
            get => (OBColor)GetValue(ColorStyleProperty);
            set => SetValue(ColorStyleProperty, value);
        }

        /// <summary>
        /// Where the renderer places the text inside the button.
        /// </summary>
        public OBTextAlignment TextAlignment
        {
            get => (OBTextAlignment)GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }

        public ObTextButtonFontStyle FontStyle
        {
            get => (ObTextButtonFontStyle)GetValue(FontStyleProperty);
            set => SetValue(FontStyleProperty, value);
        }

        /// <summary>
        /// Any object the owner keeps with the button.
        /// </summary>
        public object Tag { get; set; }

        public IOBScrollViewEvents ParentScrollEventListener { get; set; }
    }
}
