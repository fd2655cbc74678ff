/*
 * Shows text in the styles defined by OBCorporateStandards, driven by two bindable properties.
 * ColorStyle feeds TextColor through GetColorByObColor. Type picks a whole text style in
 * OnPropertyChanged, which writes font family, size and colour, and for some styles font
 * attributes. The constructor gives the Standard look with the default Grey colour style. Both
 * handlers write TextColor, so whichever property was set last decides the colour.
 */
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    public class OBLabel : Label
    {
        public OBLabel()
        {
            // The Standard look is applied here and not through the Type switch. Type starts at
            // its default, Standard, and setting a bindable property to the value it already holds
            // raises no change, so Type="Standard" alone never reaches the switch. FontAttributes
            // keeps the Label default.
            TextColor = OBCorporateStandards.GetColorByObColor(ColorStyle);
            VerticalTextAlignment = TextAlignment.Center;
            HorizontalTextAlignment = TextAlignment.Start;
            
            // Same size and font as the Standard case below; Helper.OnPlatform is given
            // DefaultTextFontFamily in all three places.
            FontSize = OBCorporateStandards.DefaultLabelFontSize;
            FontFamily = Helper.OnPlatform(OBCorporateStandards.DefaultTextFontFamily, OBCorporateStandards.DefaultTextFontFamily, OBCorporateStandards.DefaultTextFontFamily);
        }

        /// <summary>
        /// Defaults to OBColor.Grey. A change is handled in OnPropertyChanged and rewrites
        /// TextColor whatever Type is in force.
        /// </summary>
        public static readonly BindableProperty ColorStyleProperty = BindableProperty.Create("ColorStyle", typeof(OBColor), typeof(OBLabel), OBColor.Grey);

        public OBColor ColorStyle
        {
            get => (OBColor)GetValue(ColorStyleProperty);
            set => SetValue(ColorStyleProperty, value);
        }

        /// <summary>
        /// Defaults to Standard. Aliases in LabelType share numbers with the main names, so setting
        /// Title runs the PageHeadline case.
        /// </summary>
        public static readonly BindableProperty TypeProperty = BindableProperty.Create("Type", typeof(LabelType), typeof(OBLabel), LabelType.Standard);

        /// <summary>
        /// When Type is set from XAML, the string goes through OBLabelTypeConverter rather than the
        /// plain enum conversion.
        /// </summary>
        [TypeConverter(typeof(OBLabelTypeConverter))]
        public LabelType Type
        {
            get => (LabelType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        /// <summary>
        /// Twelve distinct values, 0 to 11 in declaration order, then aliases. An alias carries a
        /// main name's number, so the switch needs no case for it. A case for an alias would not
        /// compile, because it would duplicate a label.
        /// </summary>
        public enum LabelType
        {
            Standard,
            Headline,
            TeaserHeadline,
            PageHeadline,
            SafetyDialogTitleTextBlack,
            SafetyDialogTitleTextWhite,
            SubHeadline,
            MenuGroupHeadline,
            BodyText,
            DetailText,
            WarningText,
            MenuSectionHeadline,

            /// <summary>
            /// Other names for the styles above, as the pages name them. The numbers in the order
            /// above stay as they are, so 3 is PageHeadline and 9 DetailText.
            /// </summary>
            Default = Standard,
            Normal = Standard,
            Title = PageHeadline,
            MainHeading = PageHeadline,
            Header = Headline,
            SubTitle = SubHeadline,
            Subtitle2 = SubHeadline,
            ListItemTitle = SubHeadline,
            SectionHeader = MenuGroupHeadline,
            Body = BodyText,
            Text = BodyText,
            Paragraph = BodyText,
            Description = BodyText,
            Small = DetailText,
            ListItemDetail = DetailText,
            /// <summary>
            /// MenuSectionHeadline is the only style that sets FontAttributes.Bold.
            /// </summary>
            LabelBold = MenuSectionHeadline
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            // This runs for every property change, including the TextColor, FontFamily and
            // FontSize writes below. Those names match neither branch, so the writes cause no
            // further restyling.
            base.OnPropertyChanged(propertyName);

            // Only TextColor changes here. If Type is a style with its own fixed colour, such as
            // Headline, a later ColorStyle change replaces that colour.
            if (propertyName == ColorStyleProperty.PropertyName)
            {
                TextColor = OBCorporateStandards.GetColorByObColor(ColorStyle);
            }
            else if (propertyName == TypeProperty.PropertyName)
            {
                // Every case writes family, size and colour. Only Standard, WarningText and
                // MenuSectionHeadline set FontAttributes, so the other styles keep the attributes
                // already in place. For example, switching from MenuSectionHeadline to Headline
                // leaves the text Bold.
                switch (Type)
                {
                    case LabelType.Standard:
                        FontFamily = Helper.OnPlatform(OBCorporateStandards.DefaultTextFontFamily, OBCorporateStandards.DefaultTextFontFamily, OBCorporateStandards.DefaultTextFontFamily);
                        FontAttributes = FontAttributes.None;
                        FontSize = OBCorporateStandards.DefaultLabelFontSize;
                        // Standard is the only style whose colour follows ColorStyle.
                        TextColor = OBCorporateStandards.GetColorByObColor(ColorStyle);
                        break;
                    case LabelType.Headline:
                        FontFamily = Helper.OnPlatform(OBCorporateStandards.DefaultHeadlineFontFamily, OBCorporateStandards.DefaultHeadlineFontFamily, OBCorporateStandards.DefaultHeadlineFontFamily);
                        FontSize = OBCorporateStandards.DefaultHeadlineFontSize;
                        TextColor = OBCorporateStandards.GetColorByObColor(OBColor.Blue);
                        break;
                    case LabelType.TeaserHeadline:
                        // Here and in the cases below, Helper.OnPlatform gets an IOS-suffixed
                        // constant first and one shared constant for the other two arguments.
                        FontFamily = Helper.OnPlatform(OBCorporateStandards.TeaserHeadlineFontFamilyIOS, OBCorporateStandards.TeaserHeadlineFontFamily, OBCorporateStandards.TeaserHeadlineFontFamily);
                        FontSize = OBCorporateStandards.TeaserHeadlineFontSize;
                        // The colour is a hex string from OBCorporateStandards, parsed by
                        // Color.FromHex each time this style is chosen.
                        TextColor = Color.FromHex(OBCorporateStandards.TeaserHeadlineTextColorHex);
                        break;
                    case LabelType.PageHeadline:
                        FontFamily = Helper.OnPlatform(OBCorporateStandards.PageHeadlineFontFamilyIOS, OBCorporateStandards.PageHeadlineFontFamily, OBCorporateStandards.PageHeadlineFontFamily);
                        FontSize = OBCorporateStandards.PageHeadlineFontSize;
                        TextColor = Color.FromHex(OBCorporateStandards.PageHeadlineTextColorHex);
                        break;
                    case LabelType.SafetyDialogTitleTextBlack:
                        FontFamily = Helper.OnPlatform(OBCorporateStandards.SafetyDialogTitleTextFontFamilyIOS, OBCorporateStandards.SafetyDialogTitleTextFontFamily, OBCorporateStandards.SafetyDialogTitleTextFontFamily);
                        FontSize = OBCorporateStandards.SafetyDialogTitleTextFontSize;
                        TextColor = Color.FromHex(OBCorporateStandards.SafetyDialogTitleBlackTextColorHex);
                        break;
                    case LabelType.SafetyDialogTitleTextWhite:
                        FontFamily = Helper.OnPlatform(OBCorporateStandards.SafetyDialogTitleTextFontFamilyIOS, OBCorporateStandards.SafetyDialogTitleTextFontFamily, OBCorporateStandards.SafetyDialogTitleTextFontFamily);
                        FontSize = OBCorporateStandards.SafetyDialogTitleTextFontSize;
                        TextColor = Color.FromHex(OBCorporateStandards.SafetyDialogTitleWhiteTextColorHex);
                        break;
                    case LabelType.SubHeadline:
                        FontFamily = Helper.OnPlatform(OBCorporateStandards.SubHeadlineFontFamilyIOS, OBCorporateStandards.SubHeadlineFontFamily, OBCorporateStandards.SubHeadlineFontFamily);
                        FontSize = OBCorporateStandards.SubHeadlineFontSize;
                        TextColor = Color.FromHex(OBCorporateStandards.SubHeadlineTextColorHex);
                        break;
                    case LabelType.MenuGroupHeadline:
                        FontFamily = Helper.OnPlatform(OBCorporateStandards.MenuGroupHeadlineFontFamilyIOS, OBCorporateStandards.MenuGroupHeadlineFontFamily, OBCorporateStandards.MenuGroupHeadlineFontFamily);
                        FontSize = OBCorporateStandards.MenuGroupHeadlineFontSize;
                        TextColor = Color.FromHex(OBCorporateStandards.MenuGroupHeadlineTextColorHex);
                        break;
                    case LabelType.DetailText:
                        FontFamily = Helper.OnPlatform(OBCorporateStandards.DetailTextHeadlineFontFamilyIOS, OBCorporateStandards.DetailTextHeadlineFontFamily, OBCorporateStandards.DetailTextHeadlineFontFamily);
                        FontSize = OBCorporateStandards.DetailTextHeadlineFontSize;
                        TextColor = Color.FromHex(OBCorporateStandards.DetailTextHeadlineTextColorHex);
                        break;
                    case LabelType.BodyText:
                        FontFamily = Helper.OnPlatform(OBCorporateStandards.BodyTextHeadlineFontFamilyIOS, OBCorporateStandards.BodyTextHeadlineFontFamily, OBCorporateStandards.BodyTextHeadlineFontFamily);
                        FontSize = OBCorporateStandards.BodyTextHeadlineFontSize;
                        TextColor = Color.FromHex(OBCorporateStandards.BodyTextHeadlineTextColorHex);
                        break;
                    case LabelType.MenuSectionHeadline:
                        FontFamily = Helper.OnPlatform(OBCorporateStandards.DefaultMenuSectionHeadlineFontFamily, OBCorporateStandards.DefaultMenuSectionHeadlineFontFamily, OBCorporateStandards.DefaultMenuSectionHeadlineFontFamily);
                        // Bold set here is cleared again only by the Standard and WarningText
                        // cases.
                        FontAttributes = FontAttributes.Bold;
                        FontSize = OBCorporateStandards.DefaultMenuSectionHeadlineFontSize;
                        TextColor = OBCorporateStandards.GetColorByObColor(OBColor.Blue);
                        break;
                    case LabelType.WarningText:
                        FontFamily = Helper.OnPlatform(OBCorporateStandards.DefaultTextFontFamily, OBCorporateStandards.DefaultTextFontFamily, OBCorporateStandards.DefaultTextFontFamily);
                        FontAttributes = FontAttributes.None;
                        FontSize = OBCorporateStandards.WarningTextFontSize;
                        // Fixed orange, as long as ColorStyle is not changed afterwards.
                        TextColor = OBCorporateStandards.GetColorByObColor(OBColor.Orange);
                        break;
                }
            }
        }
    }
}
