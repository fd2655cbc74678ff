using System;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Controls
{
    /// <summary>
    /// This class can be used to ceate a DataTemplate based content, outside of a DataTemplate.
    /// </summary>
    public class ContentControl : ContentView
    {
        /// <summary>
        /// The item template property backing
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(ContentControl), default(DataTemplate), propertyChanged: OnItemTemplateChanged);

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentControl"/> class.
        /// </summary>
        public ContentControl()
        {
            // The template view is rebuilt on every binding context change, so state in the
            // previous view is lost.
            BindingContextChanged += HandleBindingContextChanged;
        }

        private void HandleBindingContextChanged(object sender, EventArgs e)
        {
            UpdateContent();
        }

        /// <summary>
        /// Fires on each ItemTemplate change, including the first assignment.
        /// </summary>
        private static void OnItemTemplateChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            (bindable as ContentControl)?.UpdateContent();
        }

        private void UpdateContent()
        {
            var itemTemplate = ItemTemplate;

            if (itemTemplate != null)
            {
                // The cast throws when the template produces something other than a View, such as
                // a Cell.
                View content = (View)itemTemplate.CreateContent();
                Content = content; 
            }
            else
            {
                // A null template clears the content rather than leaving the previous view.
                Content = null; //The ItemTemplate value is not valid.
            }
        }

        /// <summary>
        /// Gets or sets the template to show.
        /// </summary>
        /// <value>
        /// The item template.
        /// </value>
        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }
    }
}
