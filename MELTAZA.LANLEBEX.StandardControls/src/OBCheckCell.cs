/*
 * List cell whose only view is a padded OBLabel, fed by the FullText bindable property.
 */
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    /// <summary>
    /// List cell showing FullText, the text of one item to choose.
    /// </summary>
    public class OBCheckCell : ViewCell
    {
        /// <summary>
        /// Each change writes the new text into the label; the null default raises no change, so
        /// the label stays empty until FullText is set.
        /// </summary>
        public static readonly BindableProperty FullTextProperty = BindableProperty.Create(nameof(FullText), typeof(string), typeof(OBCheckCell), null,
            propertyChanged: (bindable, oldValue, newValue) => ((OBCheckCell)bindable).textLabel.Text = (string)newValue);

        private readonly OBLabel textLabel = new OBLabel();

        public OBCheckCell()
        {
            View = new StackLayout { Padding = new Thickness(10, 0), Children = { textLabel } };
        }

        public string FullText
        {
            get => (string)GetValue(FullTextProperty);
            set => SetValue(FullTextProperty, value);
        }
    }
}
