/*
 * OptionItemListSet turns each string into an item that carries its position, and that one list
 * backs both the ListView and the SelectedIndex lookup. Until a list is given, any index selects
 * nothing. A change of selection, whether from a tap or from the SelectedIndex setter, reaches
 * CheckOptionItemSelected through the ListView's ItemSelected handler.
 */
using System.Collections.Generic;
using System.Linq;
using MELTAZA.LANLEBEX.StandardControls.Data;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls.Controls
{
    /// <summary>
    /// A list of options to check one of. Selecting an option, by a tap or through SelectedIndex,
    /// raises CheckOptionItemSelected; SelectedIndex -1 selects none.
    /// </summary>
    public class OBListMenu : ContentView
    {
        public delegate void CheckOptionItemSelectedHandler(OBCheckOptionItem optionItem);

        public event CheckOptionItemSelectedHandler CheckOptionItemSelected;

        private readonly ListView listView;
        private List<OBCheckOptionItem> optionItems = new List<OBCheckOptionItem>();

        public OBListMenu()
        {
            var template = new DataTemplate(typeof(OBCheckCell));
            template.SetBinding(OBCheckCell.FullTextProperty, nameof(OBCheckOptionItem.Text));
            listView = new ListView { ItemTemplate = template };
            listView.ItemSelected += (sender, e) =>
            {
                // A null SelectedItem, as after SelectedIndex -1, fails the type pattern, so
                // clearing the selection raises no event.
                if (e.SelectedItem is OBCheckOptionItem item)
                    CheckOptionItemSelected?.Invoke(item);
            };
            Content = listView;
        }

        public void OptionItemListSet(List<string> items)
        {
            // Index is the position in the given list, so "A", "B" become items 0 and 1. Replacing
            // the list drops the items that the old selection pointed at.
            optionItems = items.Select((text, index) => new OBCheckOptionItem { Text = text, Index = index }).ToList();
            listView.ItemsSource = optionItems;
        }

        public int SelectedIndex
        {
            get => (listView.SelectedItem as OBCheckOptionItem)?.Index ?? -1;
            // An out-of-range value, such as 3 for a three-item list, clears the selection instead
            // of throwing.
            set => listView.SelectedItem = value >= 0 && value < optionItems.Count ? optionItems[value] : null;
        }
    }
}
