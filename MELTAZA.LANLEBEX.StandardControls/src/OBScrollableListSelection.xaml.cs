/*
 * Shows a selectable list in a Xamarin.Forms content view, with an optional title, description,
 * search filter and OK/Cancel buttons. Each bindable property pushes its value into named XAML
 * elements through a static change callback. ItemsSource is kept in itemSourceStore, and
 * ApplyFilter rebuilds the ListView's items from it using the search text and DisplayMemberPath.
 * Picking a row in the ListView sets SelectedItem and clears SelectionRequired, which enables the
 * OK buttons; OK runs OkCommand with SelectedItem and Cancel runs CancelCommand with null. Several
 * callbacks write the same buttons' visibility, so the order in which properties are set decides
 * the final state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.StandardControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OBScrollableListSelection : ContentView, IDisposable
    {
        /// <summary>
        /// Per-row height assumed by ListViewOnSizeChanged: the content height is estimated as item
        /// count times this value.
        /// </summary>
        public const int ROW_HEIGHT = 55;

        #region Properties

        public static readonly BindableProperty CancelButtonTextProperty =
            BindableProperty.Create("CancelButtonText", typeof(string), typeof(OBScrollableListSelection), "",
            BindingMode.OneWay, null, OnCancelButtonTextChanged);

        public static readonly BindableProperty OkButtonTextProperty =
            BindableProperty.Create("OkButtonText", typeof(string), typeof(OBScrollableListSelection), "",
            BindingMode.OneWay, null, OnOkButtonTextChanged);

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create("Title", typeof(string), typeof(OBScrollableListSelection), "",
            BindingMode.OneWay, null, OnTitleChanged);

        public static readonly BindableProperty DescriptionProperty =
            BindableProperty.Create("Description", typeof(string), typeof(OBScrollableListSelection), "",
            BindingMode.OneWay, null, OnDescriptionChanged);

        /// <summary>
        /// A change callback runs only when the value differs from the current one, so at the
        /// defaults here and below the buttons keep whatever state they start with.
        /// </summary>
        public static readonly BindableProperty OkButtonIsLightProperty =
            BindableProperty.Create("OkButtonIsLight", typeof(bool), typeof(OBScrollableListSelection), false,
                BindingMode.OneWay, null, OnOkButtonIsLightChanged);

        public static readonly BindableProperty CancelButtonIsLightProperty =
            BindableProperty.Create("CancelButtonIsLight", typeof(bool), typeof(OBScrollableListSelection), true,
                BindingMode.OneWay, null, OnCancelButtonIsLightChanged);

        public static readonly BindableProperty OkCommandProperty =
            BindableProperty.Create("OkCommand", typeof(ICommand), typeof(OBScrollableListSelection), null);

        public static readonly BindableProperty CancelCommandProperty =
            BindableProperty.Create("CancelCommand", typeof(ICommand), typeof(OBScrollableListSelection), null);

        public static readonly BindableProperty DisplayMemberPathProperty =
            BindableProperty.Create("DisplayMemberPath", typeof(string), typeof(OBScrollableListSelection), null,
                BindingMode.OneWay, null, OnDisplayMemberPathChanged);

        public static readonly BindableProperty PreSelectedItemProperty =
            BindableProperty.Create("PreSelectedItem", typeof(object), typeof(OBScrollableListSelection), null,
                BindingMode.OneWay, null, OnPreSelectedItemChanged);

        public static readonly BindableProperty UseOkButtonOnlyProperty =
            BindableProperty.Create("UseOkButtonOnly", typeof(bool), typeof(OBScrollableListSelection), false,
                BindingMode.OneWay, null, OnUseOkButtonOnlyChanged);

        public static readonly BindableProperty UseSearchBarProperty =
            BindableProperty.Create("UseSearchBar", typeof(bool), typeof(OBScrollableListSelection), false,
                BindingMode.OneWay, null, OnUseUseSearchBarChanged);

        public static readonly BindableProperty SelectionRequiredProperty =
            BindableProperty.Create("SelectionRequired", typeof(bool), typeof(OBScrollableListSelection), false,
                BindingMode.OneWay, null, OnSelectionRequiredChanged);

        public static readonly BindableProperty SearchBarPlaceholderProperty =
            BindableProperty.Create("SearchBarPlaceholder", typeof(string), typeof(OBScrollableListSelection), "",
                BindingMode.OneWay, null, OnSearchBarPlaceholderChanged);

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource",
            typeof(IList), typeof(OBScrollableListSelection), null, BindingMode.OneWay, null, OnItemsSourceChanged);

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem",
            typeof(object), typeof(OBScrollableListSelection), null);

        /// <summary>
        /// Changing the resolver reruns the items-source handling through
        /// OnDisplayNameResolverChanged, which reapplies the filter.
        /// </summary>
        public static readonly BindableProperty DisplayNameResolverProperty =
            BindableProperty.Create("DisplayNameResolver", typeof(Func<object, string>), typeof(OBScrollableListSelection),
                default(Func<object, string>), BindingMode.TwoWay, propertyChanged: OnDisplayNameResolverChanged);

        /// <summary>
        /// Unfiltered source; ApplyFilter gives the ListView either this sequence itself or a
        /// filtered view of it.
        /// </summary>
        private IEnumerable itemSourceStore;
        /// <summary>
        /// Both icons are loaded once in the constructor and swapped on buttonSearch as the search
        /// text becomes empty or non-empty.
        /// </summary>
        private ImageSource searchImage;
        private ImageSource clearImage;

        public object PreSelectedItem
        {
            get => GetValue(PreSelectedItemProperty);
            set => SetValue(PreSelectedItemProperty, value);
        }

        public string DisplayMemberPath
        {
            get => (string)GetValue(DisplayMemberPathProperty);
            set => SetValue(DisplayMemberPathProperty, value);
        }

        public ICommand OkCommand
        {
            get => (ICommand)GetValue(OkCommandProperty);
            set => SetValue(OkCommandProperty, value);
        }

        public ICommand CancelCommand
        {
            get => (ICommand)GetValue(CancelCommandProperty);
            set => SetValue(CancelCommandProperty, value);
        }

        public bool SelectionRequired
        {
            get => (bool)GetValue(SelectionRequiredProperty);
            set => SetValue(SelectionRequiredProperty, value);
        }

        public bool CancelButtonIsLight
        {
            get => (bool)GetValue(CancelButtonIsLightProperty);
            set => SetValue(CancelButtonIsLightProperty, value);
        }

        public bool UseOkButtonOnly
        {
            get => (bool)GetValue(UseOkButtonOnlyProperty);
            set => SetValue(UseOkButtonOnlyProperty, value);
        }

        public bool OkButtonIsLight
        {
            get => (bool)GetValue(OkButtonIsLightProperty);
            set => SetValue(OkButtonIsLightProperty, value);
        }

        public bool UseSearchBar
        {
            get => (bool)GetValue(UseSearchBarProperty);
            set => SetValue(UseSearchBarProperty, value);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string SearchBarPlaceholder
        {
            get => (string)GetValue(SearchBarPlaceholderProperty);
            set => SetValue(SearchBarPlaceholderProperty, value);
        }

        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        public string OkButtonText
        {
            get => (string)GetValue(OkButtonTextProperty);
            set => SetValue(OkButtonTextProperty, value);
        }

        public string CancelButtonText
        {
            get => (string)GetValue(CancelButtonTextProperty);
            set => SetValue(CancelButtonTextProperty, value);
        }

        private static void OnUseUseSearchBarChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is OBScrollableListSelection slc)) return;
            var isVisible = (bool)newValue;
            slc.filterSearchBar.IsVisible = isVisible;
        }

        private static void OnOkButtonIsLightChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is OBScrollableListSelection slc)) return;
            var isLight = (bool)newValue;

            // Chooses which of the two OK buttons is shown. OnUseOkButtonOnlyChanged writes the
            // same two buttons, so whichever callback runs last wins.
            slc.okButton.IsVisible = !isLight;
            slc.okButtonLight.IsVisible = isLight;
        }

        private static void OnUseOkButtonOnlyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is OBScrollableListSelection slc)) return;
            var useOkButtonOnly = (bool)newValue;

            // True hides all four paired buttons and shows only okButtonSingle. False shows both
            // variants of each pair at once, ignoring OkButtonIsLight and CancelButtonIsLight
            // until those change again.
            slc.okButton.IsVisible = !useOkButtonOnly;
            slc.okButtonLight.IsVisible = !useOkButtonOnly;
            slc.cancelButton.IsVisible = !useOkButtonOnly;
            slc.cancelButtonLight.IsVisible = !useOkButtonOnly;
            slc.okButtonSingle.IsVisible = useOkButtonOnly;
        }

        private static void OnCancelButtonIsLightChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is OBScrollableListSelection slc)) return;
            var isLight = (bool)newValue;

            slc.cancelButton.IsVisible = !isLight;
            slc.cancelButtonLight.IsVisible = isLight;
        }

        private static void OnSelectionRequiredChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is OBScrollableListSelection slc)) return;
            var selectionRequired = (bool)newValue;

            // All three OK buttons are disabled while a selection is required, so OkCommand cannot
            // run with no item chosen.
            slc.okButtonSingle.IsEnabled = !selectionRequired;
            slc.okButtonLight.IsEnabled = !selectionRequired;
            slc.okButton.IsEnabled = !selectionRequired;

            // On becoming required, the current selection is dropped both here and in the
            // ListView, so a row must be picked again.
            if (!selectionRequired) return;
            slc.SelectedItem = null;
            slc.ListView.SelectedItem = null;
        }

        private static void OnTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is OBScrollableListSelection slc)) return;
            var title = (string)newValue;
            slc.titleLabel.Text = title;
            // A null or empty title hides the label, so no blank space is left.
            slc.titleLabel.IsVisible = !string.IsNullOrEmpty(title);
        }

        private static void OnSearchBarPlaceholderChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is OBScrollableListSelection slc)) return;
            var searchBarPlaceholder = (string)newValue;
            slc.entrySearch.Placeholder = searchBarPlaceholder;
        }

        private static void OnDescriptionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is OBScrollableListSelection slc)) return;
            var description = (string)newValue;
            slc.descriptionLabel.Text = description;
            // Same rule as the title: an empty description hides its label.
            slc.descriptionLabel.IsVisible = !string.IsNullOrEmpty(description);
        }

        private static void OnCancelButtonTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is OBScrollableListSelection slc)) return;
            slc.cancelButton.Text = (string)newValue;
            slc.cancelButtonLight.Text = (string)newValue;
        }

        private static void OnOkButtonTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is OBScrollableListSelection slc)) return;
            slc.okButton.Text = (string)newValue;
            slc.okButtonLight.Text = (string)newValue;
            slc.okButtonSingle.Text = (string)newValue;
        }

        private static void OnDisplayNameResolverChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (!(bindable is OBScrollableListSelection slc)) return;
            // The current ItemsSource is passed as both old and new value, only to force
            // ApplyFilter to run again; if ItemsSource is null, both are null and
            // OnItemsSourceChanged returns early.
            OnItemsSourceChanged(bindable, slc.ItemsSource, slc.ItemsSource);
        }

        public Func<object, string> DisplayNameResolver
        {
            get => (Func<object, string>)GetValue(DisplayNameResolverProperty);
            set => SetValue(DisplayNameResolverProperty, value);
        }

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set
            {
                // The == on object compares references, so a distinct but equal item is still
                // written. The guard applies only to writes through this setter, not to SetValue
                // calls made elsewhere.
                if (SelectedItem == value) return;
                SetValue(SelectedItemProperty, value);
            }
        }

        #endregion Properties

        #region Construct / Destruct

        public OBScrollableListSelection()
        {
            InitializeComponent();

            // Row selection drives SelectedItem and SelectionRequired, and size changes drive the
            // height and scroll mode.
            ListView.ItemSelected += ListViewOnItemSelected;
            ListView.SizeChanged += ListViewOnSizeChanged;

            // Icons come from resources embedded in this control's assembly. The button starts
            // with the search icon because the search text starts empty.
            searchImage = Helper.GetImageSourceFromAssembly("Resources.ic_action_search.png", typeof(OBScrollableListSelection));
            clearImage = Helper.GetImageSourceFromAssembly("Resources.icon_delete_text.png", typeof(OBScrollableListSelection));
            buttonSearch.Source = searchImage;
        }

        private void ListViewOnSizeChanged(object sender, EventArgs eventArgs)
        {
            var listView = (View)sender;

            // Uses the unfiltered ItemsSource count, not the filtered rows. Example: 10 items give
            // 550.
            var rowHeight = (ItemsSource?.Count ?? 0) * ROW_HEIGHT;
            var listHeight = Convert.ToInt32(listView.Height);

            // Example: with 10 items and a measured height of 300, 300 < 550, so the request
            // becomes 550 - 27.5 = 522.5 and scrolling is turned on.
            if (listHeight < rowHeight)
            {
                double height = rowHeight - 27.5;
                // Example: 1 item and a height of 40 give 55 - 27.5 = 27.5, which is raised to the
                // 55 floor.
                ListView.HeightRequest = height < ROW_HEIGHT ? ROW_HEIGHT : height;
                ListView.IsScrollable = true;
            }
            else
            {
                // If all rows fit, scrolling is switched off.
                ListView.IsScrollable = false;
            }
        }

        private void ListViewOnItemSelected(object sender, SelectedItemChangedEventArgs selectedItemChangedEventArgs)
        {
            // SelectedItem is set before SelectionRequired. A null selection then sets
            // SelectionRequired to true, whose callback clears both selections again and disables
            // OK; a real item sets it to false and enables OK.
            SelectedItem = selectedItemChangedEventArgs.SelectedItem;
            SelectionRequired = SelectedItem == null;
        }

        private static void OnPreSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A direct cast, unlike the pattern checks in the other callbacks, so any other
            // bindable type throws here.
            var slc = (OBScrollableListSelection)bindable;

            // Null is ignored, so resetting PreSelectedItem does not clear an existing selection.
            if (newValue == null) return;

            slc.SelectedItem = newValue;
            // Setting the ListView's selection too keeps the visible highlight in step with
            // SelectedItem.
            slc.ListView.SelectedItem = newValue;
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Nothing to do when the source goes from null to null; a change from a list to null
            // still runs ApplyFilter with an empty store.
            if (Equals(newValue, null) && Equals(oldValue, null))
                return;

            var slc = (OBScrollableListSelection)bindable;
            // The IList is stored as a plain IEnumerable, and the filter reads this field rather
            // than ItemsSource.
            slc.itemSourceStore = (IEnumerable)newValue;
            slc.ApplyFilter();
        }

        private static void OnDisplayMemberPathChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (Equals(newValue, null) && Equals(oldValue, null))
                return;

            var slc = (OBScrollableListSelection)bindable;
            // Relies on ListView.ItemTemplate being set before this runs, since its bindings are
            // edited in place.
            var bindings = slc.ListView.ItemTemplate.Bindings;
            // An empty or whitespace path removes the text binding on
            // OBCheckCell.FullTextProperty; otherwise that property is bound to the given path on
            // each row's item.
            if (string.IsNullOrWhiteSpace((string)newValue))
                bindings.Remove(OBCheckCell.FullTextProperty);
            else
                bindings[OBCheckCell.FullTextProperty] = new Binding((string)newValue);
            slc.ApplyFilter();
        }

        public void Dispose()
        {
            // Only the ItemSelected handler is detached here.
            ListView.ItemSelected -= ListViewOnItemSelected;
        }

        #endregion Construct / Destruct

        #region Events

        private void CancelButton_OnClicked(object sender, EventArgs e)
        {
            // Cancel passes no parameter; the command gets null.
            CancelCommand?.Execute(null);
        }

        private void OkButton_OnClicked(object sender, EventArgs e)
        {
            // SelectedItem is null unless a row is selected, but the OK buttons are disabled while
            // SelectionRequired is true.
            OkCommand?.Execute(SelectedItem);
        }

        #endregion Events

        private void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // The list is refiltered on every keystroke, and the icon then shows the clear image
            // whenever any text is present.
            ApplyFilter();

            buttonSearch.Source = string.IsNullOrEmpty(entrySearch.Text) ? searchImage : clearImage;
        }

        private void ApplyFilter()
        {
            // With no DisplayMemberPath this method assigns nothing to the ListView and leaves
            // SelectionRequired as it was.
            if (string.IsNullOrEmpty(DisplayMemberPath)) return;
            // Wraps the non-generic store as IEnumerable<object> for LINQ; a null store becomes an
            // empty sequence.
            var enumerable = (from object x in (this.itemSourceStore ?? Enumerable.Empty<object>()) select x);
            if (string.IsNullOrEmpty(entrySearch.Text))
            {
                // With no search text, the ListView gets the original source object itself, not a
                // copy.
                this.ListView.ItemsSource = itemSourceStore;
            }
            else
            {
                // The Where is lazy, so it is evaluated whenever the ListView enumerates it and
                // reads entrySearch.Text at that moment. DisplayMemberPath is looked up as one
                // property name on each item's runtime type.
                this.ListView.ItemsSource = enumerable.Where(x =>
                {
                    var value = x.GetType().GetProperty(DisplayMemberPath).GetValue(x, null) as string;
                    // A null or non-string property value never matches the search.
                    if (value == null) return false;

                    // Case is ignored by upper-casing both sides. Example: typing "ber" matches an
                    // item whose value is "Berlin".
                    return value.ToUpper().Contains(entrySearch.Text.ToUpper());
                });
            }

            // Each refilter invalidates the selection, but the callback clears it only if
            // SelectionRequired was false before, because the callback runs only on a change.
            SelectionRequired = true;
        }

        private void ButtonSearch_OnClicked(object sender, EventArgs e)
        {
            // The button acts on the search text: an empty search box gets focus, and a non-empty
            // one is cleared, which removes the filter.
            if (string.IsNullOrEmpty(entrySearch.Text))
            {
                entrySearch.Focus();
            }
            else
            {
                entrySearch.Text = string.Empty;
            }
        }
    }
}
