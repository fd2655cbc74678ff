/*
 * Renders a menu entry as a list cell holding one label inside a horizontal stack. Three bindable
 * properties carry the entry's text, colour and style. The property-changed override relays each
 * change to the label or the layout, so the label itself is never bound. The style is bound to the
 * binding context at construction, while text and colour are left for users of the cell to set.
 */
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    public class OBMenuCell : ViewCell
    {
        readonly StackLayout stackLayout;
        readonly OBLabel textLabel;

        public OBMenuCell()
        {
            // Created before the stack so it can be placed among the stack's children, and the
            // override later writes to this same instance.
            textLabel = new OBLabel() { VerticalTextAlignment = TextAlignment.Center };
            stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 0, 0, 0),
                Children = {
                    textLabel
                }
            };

            // Binds to a "StyleType" path on each item's binding context, so the item's own style
            // value drives this cell's look.
            SetBinding(StyleTypeProperty, new Binding("StyleType"));

            View = stackLayout;
        }



        public static readonly BindableProperty TextProperty = BindableProperty.Create(
               propertyName: "Text",
               returnType: typeof(string),
               declaringType: typeof(OBMenuCell),
               defaultValue: default(string),
               defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty ColorStyleProperty = BindableProperty.Create(
            propertyName: "ColorStyle",
            returnType: typeof(OBColor),
            declaringType: typeof(OBMenuCell),
            defaultValue: OBColor.Grey,
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty StyleTypeProperty = BindableProperty.Create(
            propertyName: "StyleType",
            returnType: typeof(OBMenuCellStyle),
            declaringType: typeof(OBMenuCell),
            defaultValue: OBMenuCellStyle.Default,
            defaultBindingMode: BindingMode.OneWay);

        public OBColor ColorStyle
        {
            get { return (OBColor)GetValue(ColorStyleProperty); }
            set { SetValue(ColorStyleProperty, value); }
        }


        public OBMenuCellStyle StyleType
        {
            get { return (OBMenuCellStyle)GetValue(StyleTypeProperty); }
            set { SetValue(StyleTypeProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Only Headline changes the layout: it removes the 10-unit left indent and switches the
        /// label to bold in the button font. Any other style value leaves the label as it is.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == StyleTypeProperty.PropertyName)
            {
                if (StyleType == OBMenuCellStyle.Headline)
                {
                    stackLayout.Padding = new Thickness(0, 0, 0, 0);
                    textLabel.FontAttributes = FontAttributes.Bold;
                    textLabel.FontFamily = Helper.OnPlatform(OBCorporateStandards.DefaultButtonFontFamilyiOs, OBCorporateStandards.DefaultButtonFontFamily, OBCorporateStandards.DefaultButtonFontFamily);

                }
            }
            else if (propertyName == TextProperty.PropertyName)
            {
                // Runs after SetValue, so leaving Text unset keeps the label's text at the null
                // default.
                textLabel.Text = Text;
            }
            else if (propertyName == ColorStyleProperty.PropertyName)
            {
                textLabel.ColorStyle = ColorStyle;
            }
        }

    }
}
