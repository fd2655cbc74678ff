/*
 * Holds the corporate design values as static fields and constants. Colours are Color fields, and
 * GetColorByObColor turns an OBColor palette entry into one of them. OBButton reads the enabled
 * and disabled opacities and the button font from here. Font families come as pairs of names for
 * the two platforms, and each text style bundles a family pair, a size and a colour given as a hex
 * string.
 */
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    /// <summary>
    /// The corporate design in one place: colours, the opacities of enabled and disabled controls,
    /// font families and sizes, and the text styles OBLabel applies. Font families come in an
    /// Android name and an iOS name (the ...IOS members).
    /// </summary>
    public static class OBCorporateStandards
    {
        #region Colours

        public static readonly Color OboBlack = Color.FromHex("#1D1D1B");
        public static readonly Color OboWhite = Color.White;
        public static readonly Color OboGreen = Color.FromHex("#91AD41");
        public static readonly Color OboGrey = Color.FromHex("#6F6F6E");
        public static readonly Color OboBlue = Color.FromHex("#0F4C81");
        public static readonly Color OboOrange = Color.FromHex("#E8730F");
        /// <summary>
        /// OboDark and OboLime are private, so outside this class they are reached only through
        /// GetColorByObColor.
        /// </summary>
        private static readonly Color OboDark = Color.FromHex("#333333");
        private static readonly Color OboLime = Color.FromHex("#B5C900");
        public static readonly Color OboGreyBrown6 = Color.FromHex("#F4F3F2");
        public static readonly Color OboGreyBrown20 = Color.FromHex("#E0E0DE");
        public static readonly Color OboGreyBrown30 = Color.FromHex("#D6D4D0");
        public static readonly Color OboGreyBrown60 = Color.FromHex("#A19D96");

        /// <summary>
        /// The half-transparent layer laid over a page while it is busy or shows a dialog.
        /// </summary>
        public static readonly Color OboBusyBackground = Color.FromRgba(0, 0, 0, 0.5);

        /// <summary>
        /// Each palette entry maps to its own field, except Grey, which has no case and falls to
        /// the default. Secondary, which equals Grey, also falls there, as does any number outside
        /// the enum, so (OBColor)42 yields OboGrey too. Primary and Link share their values with
        /// Blue and Lime, so they take those cases.
        /// </summary>
        public static Color GetColorByObColor(OBColor color)
        {
            switch (color)
            {
                case OBColor.Blue:
                    return OboBlue;
                case OBColor.Dark:
                    return OboDark;
                case OBColor.Green:
                    return OboGreen;
                case OBColor.GreyBrown20:
                    return OboGreyBrown20;
                case OBColor.GreyBrown30:
                    return OboGreyBrown30;
                case OBColor.GreyBrown60:
                    return OboGreyBrown60;
                case OBColor.Lime:
                    return OboLime;
                case OBColor.Orange:
                    return OboOrange;
                default:
                    return OboGrey;
            }
        }

        #endregion

        #region States

        /// <summary>
        /// OBButton sets Opacity to one of these two values whenever IsEnabled changes.
        /// </summary>
        public const double EnabledStateOpacity = 1.0;
        public const double DisabledStateOpacity = 0.4;
        public const FontAttributes OboFontAttributeNone = FontAttributes.None;

        #endregion

        #region Fonts

        /// <summary>
        /// Each Arial font comes as the name used on Android and the name used on iOS; Georgia has
        /// one name used for both.
        /// </summary>
        public const string ArialRegular = "Arial Regular";
        public const string ArialRegularIOS = "ArialMT";
        private const string ArialBold = "Arial Bold";
        private const string ArialBoldIOS = "Arial-BoldMT";
        private const string Georgia = "Georgia";

        /// <summary>
        /// DefaultFontFamily names the family alone, with no weight and no iOS counterpart.
        /// </summary>
        public const string DefaultFontFamily = "Arial";
        public const string DefaultTextFontFamily = ArialRegular;
        public const string DefaultButtonFontFamily = ArialBold;
        public const string DefaultButtonFontFamilyiOs = ArialBoldIOS;
        public const string DefaultHeadlineFontFamily = Georgia;
        public const string DefaultMenuSectionHeadlineFontFamily = ArialBold;

        public const int DefaultLabelFontSize = 16;
        public const int DefaultButtonFontSize = 16;
        public const int DefaultHeadlineFontSize = 24;
        public const int DefaultMenuSectionHeadlineFontSize = 20;
        public const int WarningTextFontSize = 14;

        #endregion

        #region Text styles

        /// <summary>
        /// Each text style below gives a family, an iOS family, a size and a text colour. The
        /// colour is a hex string because a const cannot hold a Color. SafetyDialogTitle has both a
        /// black and a white colour.
        /// </summary>
        public const string TeaserHeadlineFontFamily = Georgia;
        public const string TeaserHeadlineFontFamilyIOS = Georgia;
        public const int TeaserHeadlineFontSize = 28;
        /// <summary>
        /// This hex value matches OboBlue, so the teaser, page and menu group headlines share the
        /// palette's blue.
        /// </summary>
        public const string TeaserHeadlineTextColorHex = "#0F4C81";

        public const string PageHeadlineFontFamily = Georgia;
        public const string PageHeadlineFontFamilyIOS = Georgia;
        public const int PageHeadlineFontSize = 24;
        public const string PageHeadlineTextColorHex = "#0F4C81";

        public const string SubHeadlineFontFamily = ArialBold;
        public const string SubHeadlineFontFamilyIOS = ArialBoldIOS;
        public const int SubHeadlineFontSize = 18;
        /// <summary>
        /// Matches OboDark. The body and detail styles use the value of OboGrey, and the black
        /// safety dialog title uses that of OboBlack.
        /// </summary>
        public const string SubHeadlineTextColorHex = "#333333";

        public const string MenuGroupHeadlineFontFamily = ArialBold;
        public const string MenuGroupHeadlineFontFamilyIOS = ArialBoldIOS;
        public const int MenuGroupHeadlineFontSize = 20;
        public const string MenuGroupHeadlineTextColorHex = "#0F4C81";

        public const string BodyTextHeadlineFontFamily = ArialRegular;
        public const string BodyTextHeadlineFontFamilyIOS = ArialRegularIOS;
        public const int BodyTextHeadlineFontSize = 16;
        public const string BodyTextHeadlineTextColorHex = "#6F6F6E";

        /// <summary>
        /// Detail text differs from body text only in size, 13 against 16.
        /// </summary>
        public const string DetailTextHeadlineFontFamily = ArialRegular;
        public const string DetailTextHeadlineFontFamilyIOS = ArialRegularIOS;
        public const int DetailTextHeadlineFontSize = 13;
        public const string DetailTextHeadlineTextColorHex = "#6F6F6E";

        public const string SafetyDialogTitleTextFontFamily = ArialBold;
        public const string SafetyDialogTitleTextFontFamilyIOS = ArialBoldIOS;
        public const int SafetyDialogTitleTextFontSize = 20;
        public const string SafetyDialogTitleBlackTextColorHex = "#1D1D1B";
        public const string SafetyDialogTitleWhiteTextColorHex = "#FFFFFF";

        #endregion
    }
}
