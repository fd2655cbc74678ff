/*
 * Renders one view per item of ItemsSource into a vertical StackLayout, using ItemTemplate. A
 * change to either property, or a CollectionChanged event from an observable source, rebuilds the
 * whole stack. When the source is swapped, the subscription moves from the old collection to the
 * new one. For each item the template is resolved separately when it is a selector, and the item
 * becomes the binding context of the created view.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace MELTAZA.LANLEBEX.Cockpit.Controls
{
    public class TemplatedStackLayout : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(
                "ItemsSource",
                typeof(IEnumerable),
                typeof(MELTAZA.LANLEBEX.Cockpit.Views.Controls.TemplatedScrollView),
                default(IEnumerable), BindingMode.Default,
                propertyChanged: BindingPropertyChanged);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(
                "ItemTemplate",
                typeof(DataTemplate),
                typeof(MELTAZA.LANLEBEX.Cockpit.Views.Controls.TemplatedScrollView),
                default(DataTemplate),
                propertyChanged: (bindable, oldValue, newValue) => ((TemplatedStackLayout)bindable).Render());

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

        /// <summary>
        /// Detaching from the old collection before attaching to the new one keeps a replaced
        /// source from triggering further renders of this view.
        /// </summary>
        static void BindingPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // This is null when the value is null, which is why the tests below compare with true.
            var oldValueIsObserveable = oldValue?.GetType().GetTypeInfo()
                .ImplementedInterfaces
                .Any(i => i == typeof(INotifyCollectionChanged));

            var newValueIsObserveable = newValue?.GetType().GetTypeInfo()
                .ImplementedInterfaces
                .Any(i => i == typeof(INotifyCollectionChanged));

            var view = (TemplatedStackLayout)bindable;

            if (oldValueIsObserveable == true)
            {
                var oldValueObserver = oldValue as INotifyCollectionChanged;
                if (oldValueObserver != null)
                {
                    oldValueObserver.CollectionChanged -= view.OnCollectionChanged;
                }
            }

            if (newValueIsObserveable == true)
            {
                var newValueObserver = newValue as INotifyCollectionChanged;
                if (newValueObserver != null)
                {
                    newValueObserver.CollectionChanged += view.OnCollectionChanged;
                }
            }

            // The check is by reference, so assigning the same collection instance does not
            // rebuild.
            if (oldValue != newValue)
            {
                view.Render();
            }
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Render();
        }

        void Render()
        {
            // Render is reached from ItemsSource and ItemTemplate changes and collection events. With the
            // template or source missing, the previous Content stays.
            if (ItemTemplate == null || ItemsSource == null)
            {
                return;
            }

            var stackLayout = new StackLayout { Orientation = StackOrientation.Vertical };
            foreach (var item in ItemsSource)
            {
                var dataTemplate = ItemTemplate;
                // A DataTemplateSelector picks a template per item, so one list can mix layouts;
                // the container argument is passed as null.
                if (ItemTemplate is DataTemplateSelector)
                {
                    dataTemplate = ItemTemplate.SelectDataTemplate(item, null);
                }

                // Only templates whose content is a ViewCell produce a child, and the child is the
                // cell's View; any other content is dropped and that item is skipped without
                // error.
                var container = dataTemplate.CreateContent() as ViewCell;
                if (container != null)
                {
                    container.View.BindingContext = item;
                    stackLayout.Children.Add(container.View);
                }
            }

            // The stack replaces Content entirely, so every collection event rebuilds all children
            // at a cost that grows with the item count.
            Content = stackLayout;
        }
    }
}
