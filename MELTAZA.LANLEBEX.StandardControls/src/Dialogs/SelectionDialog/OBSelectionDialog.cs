using System.Collections;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls.Dialogs.SelectionDialog
{
    /// <summary>
    /// A list to choose one item from, over a dimmed page. OK reports the chosen item, Cancel a
    /// Canceled result without one. autoTurning and noPageTurnsOnKeyboardOpen tell the platform
    /// whether the page may turn with the device while the dialog is shown; the dialog itself has
    /// no use for them.
    /// </summary>
    public class OBSelectionDialog : ContentView
    {
        public delegate void SelectionDialogResultAvailableEventHandler(SelectionDialogResult result);

        public event SelectionDialogResultAvailableEventHandler SelectionDialogResultAvailable;

        private readonly OBScrollableListSelection list;

        public OBSelectionDialog(IList itemSource, string title, string okButtonText, string cancelButtonText, object preSelectedItem,
            string displayMemberPath, bool useSearchBar, bool useOkButtonOnly, string description, bool autoTurning,
            bool cancelButtonIsLight, bool noPageTurnsOnKeyboardOpen, string searchBarPlaceHolder)
        {
            // The order matters: the items must be there before DisplayMemberPath fills the list,
            // and the pre-selection comes last, since filling the list clears the selection.
            list = new OBScrollableListSelection
            {
                Title = title,
                Description = description,
                OkButtonText = okButtonText,
                CancelButtonText = cancelButtonText,
                CancelButtonIsLight = cancelButtonIsLight,
                UseOkButtonOnly = useOkButtonOnly,
                UseSearchBar = useSearchBar,
                SearchBarPlaceholder = searchBarPlaceHolder,
                ItemsSource = itemSource,
                DisplayMemberPath = displayMemberPath,
                PreSelectedItem = preSelectedItem,
                Margin = 20,
                VerticalOptions = LayoutOptions.Center,
                OkCommand = new Command<object>(item => OnSelectionDialogResultAvailable(new SelectionDialogResult { SelectedItem = item, SelectionResultType = SelectionResultType.Ok })),
                CancelCommand = new Command(() => OnSelectionDialogResultAvailable(new SelectionDialogResult { SelectionResultType = SelectionResultType.Canceled }))
            };
            BackgroundColor = OBCorporateStandards.OboBusyBackground;
            Content = list;
        }

        public bool OkButtonIsLight
        {
            get => list.OkButtonIsLight;
            set => list.OkButtonIsLight = value;
        }

        public bool CancelButtonIsLight
        {
            get => list.CancelButtonIsLight;
            set => list.CancelButtonIsLight = value;
        }

        public bool UseSearchBar
        {
            get => list.UseSearchBar;
            set => list.UseSearchBar = value;
        }

        public bool UseOkButtonOnly
        {
            get => list.UseOkButtonOnly;
            set => list.UseOkButtonOnly = value;
        }

        public bool SelectionRequired
        {
            get => list.SelectionRequired;
            set => list.SelectionRequired = value;
        }

        public string SearchBarPlaceHolder
        {
            get => list.SearchBarPlaceholder;
            set => list.SearchBarPlaceholder = value;
        }

        public void OnSelectionDialogResultAvailable(SelectionDialogResult result)
        {
            SelectionDialogResultAvailable?.Invoke(result);
        }
    }
}
