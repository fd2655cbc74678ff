/*
 * Shows a collection inside a ScrollView by building a StackLayout with one view per item in
 * ItemsSource, made from ItemTemplate, and putting it in Content. Setting ItemsSource moves the
 * CollectionChanged subscription from the old collection to the new one. Both a new ItemsSource
 * and every collection change rebuild the whole layout through Render.
 */
using System.Collections.Specialized;
using Xamarin.Forms;
using System.Linq;
using System.Collections;
using System.Reflection;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Controls
{
    public class TemplatedScrollView : ScrollView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(TemplatedScrollView), null,
                BindingMode.Default, null, propertyChanged: BindingPropertyChanged);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(TemplatedScrollView));

        private static void BindingPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // These are null when the value is null, so the == true checks below skip a missing
            // collection as well as one that raises no change events.
            bool? isOldINotifyCollectionChanged = oldValue?.GetType().GetTypeInfo().ImplementedInterfaces.Any(i => i == typeof(INotifyCollectionChanged));
            bool? isNewINotifyCollectionChanged = newValue?.GetType().GetTypeInfo().ImplementedInterfaces.Any(i => i == typeof(INotifyCollectionChanged));
            var repeater = (TemplatedScrollView)bindable;
            if (isOldINotifyCollectionChanged == true)
            {
                var collectionChanged = oldValue as INotifyCollectionChanged;
                if (collectionChanged != null)
                    collectionChanged.CollectionChanged -= repeater.OnCollectionChanged;
            }

            if (isNewINotifyCollectionChanged == true)
            {
                var collectionChanged = newValue as INotifyCollectionChanged;
                if (collectionChanged != null)
                    collectionChanged.CollectionChanged += repeater.OnCollectionChanged;
            }

            // Changing ItemTemplate alone does not re-render; only a new ItemsSource reference or
            // a collection change does.
            if (oldValue != newValue)
                repeater.Render();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Render();
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public void Render()
        {
            // With no template or no source, the existing Content is left as it is.
            if (ItemTemplate == null || ItemsSource == null)
                return;
            // Orientation follows the scroll view: only Vertical stacks vertically, and any other
            // value stacks horizontally.
            var stackLayout = new StackLayout
            {
                Orientation = Orientation == ScrollOrientation.Vertical ? StackOrientation.Vertical : StackOrientation.Horizontal
            };
            foreach (var item in ItemsSource)
            {
                // The template must produce a ViewCell; an item whose template yields anything
                // else is left out, and each kept item becomes its view's BindingContext.
                var cell = ItemTemplate.CreateContent() as ViewCell;
                if (cell == null) continue;
                cell.View.BindingContext = item;
                stackLayout.Children.Add(cell.View);
            }

            Content = stackLayout;
        }
    }
}
