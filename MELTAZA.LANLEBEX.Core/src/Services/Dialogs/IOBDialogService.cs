using System;
using System.Collections;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Core.Services.Dialogs
{
    /// <summary>
    /// Interface for all operations around Service Layer dialogs.
    /// </summary>
    public interface IOBDialogService
    {
        #region New Dialog Methods

        /// <summary>
        /// Shows a custom dialog modally. The dialog type must be previously registered (via <see cref="DialogService.RegisterCustomDialog{TDialog}(string)"/>
        /// or <see cref="DialogService.RegisterCustomDialog(string,System.Type)"/>).
        /// The dialog must have a viewmodel instance of type  <see cref="AbstractCustomDialogViewModel"/>.
        /// </summary>
        /// <param name="dialogKey">The registration key of the dialog to show.</param>
        /// <returns>The dialog result after the dialog has closed.</returns>
        Task<DialogResult> ShowCustomDialog(string dialogKey);

        /// <summary>
        /// Shows a custom dialog modally. The dialog type must be previously registered (via <see cref="DialogService.RegisterCustomDialog{TDialog}(string)"/>
        /// or <see cref="DialogService.RegisterCustomDialog(string,System.Type)"/>).
        /// The dialog must have a viewmodel instance of type  <see cref="AbstractCustomDialogViewModel"/>.
        /// </summary>
        /// <param name="dialogKey">The registration key of the dialog to show.</param>
        /// <param name="parameters">Optional parameters for the dialog.</param>
        /// <returns>The dialog result after the dialog has closed.</returns>
        Task<DialogResult> ShowCustomDialog(string dialogKey, params object[] parameters);

        /// <summary>
        /// Shows a custom dialog modally. The dialog type must be previously registered (via <see cref="DialogService.RegisterCustomDialog{TDialog}(string)"/>
        /// or <see cref="DialogService.RegisterCustomDialog(string,System.Type)"/>).
        /// </summary>
        /// <param name="dialogKey">The registration key of the dialog to show.</param>
        /// <param name="viewModel">The viewmodel of the dialog. Must be set to the dialog DataContext by the dialog implementation.</param>
        /// <param name="parameters">Optional parameters for the dialog.</param>
        /// <returns>The dialog result after the dialog has closed.</returns>
        Task<DialogResult> ShowCustomDialogWithViewModel(string dialogKey, object viewModel, params object[] parameters);

        /// <summary>
        /// Shows the selection dialog.
        /// </summary>
        /// <param name="itemSource">Source data.</param>
        /// <param name="title">Title.</param>
        /// <param name="okButtonText">The ok button text.</param>
        /// <param name="cancelButtonText">The cancel button text.</param>
        /// <param name="preSelectedItem">The optional pre selected item.</param>
        /// <param name="displayMemberPath">The optional display member path.</param>
        /// <param name="okButtonIsLight">Should the okButton and its text color be Light</param>
        /// <param name="cancelButtonIsLight">Should the cancelButton and its text color be Light</param>
        /// <param name="description">The optional dialog description text</param>
        /// <param name="useSearchBar">Whether a searchbar should be displayed</param>
        /// <param name="selectionRequired">Whether a selection is required. Ok-Button will not be clickable if there is no selection. </param>
        /// <param name="useOkButtonOnly">Whether only the Ok Button should be displayed</param>
        /// <param name="searchBarPlaceHolder">The placeholder for the searchbar (only used if "useSearchBar" is set to TRUE)</param>
        /// <returns>
        /// The selected item when Ok button was pressed; Null if canceled or no item was selected.
        /// </returns>
        Task<SelectionDialogResult> ShowSelectionDialog(
            IList itemSource,
            string title,
            string okButtonText,
            string cancelButtonText,
            object preSelectedItem = null,
            string displayMemberPath = null,
            bool okButtonIsLight = false,
            bool cancelButtonIsLight = true,
            string description = "",
            bool useSearchBar = false,
            bool useOkButtonOnly = false,
            bool selectionRequired = false,
            string searchBarPlaceHolder = ""
            );

        #endregion
        #region Legacy Dialog Methods
        /// <summary>
        /// Show a confirmation dialog
        /// </summary>
        /// <param name="title">The dialog title.</param>
        /// <param name="message">The dialog message.</param>
        /// <param name="cancelButtonText">The Cancel text; when null, no cancel button is shown.</param>
        /// <param name="yesButtonText">The Yes text; if null, a standard "yes" will be shown </param>
        /// <param name="noButtonText">The No text; if null, a standard "no" will be shown </param>
        /// <param name="cancelButtonIsLight">Should the cancelButton and its text color be Light</param>
        /// <param name="yesButtonIsLight">Should the yesButton and its text color be Light</param>
        /// <param name="noButtonIsLight">Should the noButton and its text color be Light</param>
        /// <param name="dialogMessageType">default -> contains all the buttons; intoOnly -> just cancel-button</param>
        /// <returns>A task with the user selected result: Yes, No or Canceled </returns>
        Task<DialogResult> ShowDialog(string title, string message, string cancelButtonText,
             string yesButtonText = null, string noButtonText = null,
             bool cancelButtonIsLight = false, bool yesButtonIsLight = false, bool noButtonIsLight = false, DialogMessageType dialogMessageType = DialogMessageType.Default);

        /// <summary>
        /// In case a "hard" dialog has to be closed
        /// </summary>
        void CloseDialog();

        /// <summary>
        /// Shows an error dialog.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="title">The title.</param>
        /// <param name="buttonText">The button text.</param>
        /// <param name="afterHideCallback">Callback done after the dialog has been dismissed.</param>
        /// <returns></returns>
        Task ShowError(string message, string title, string buttonText, Action afterHideCallback);

        /// <summary>
        /// Shows an error dialog.
        /// </summary>
        /// <param name="error">The error.</param>
        /// <param name="title">The title.</param>
        /// <param name="buttonText">The button text.</param>
        /// <param name="afterHideCallback">Callback done after the dialog has been dismissed.</param>
        /// <returns></returns>
        Task ShowError(Exception error, string title, string buttonText, Action afterHideCallback);

        /// <summary>
        /// Shows a message dialog.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="title">The title.</param>
        /// <returns></returns>
        Task ShowMessage(string message, string title);

        /// <summary>
        /// Shows a message dialog.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="title">The title.</param>
        /// <param name="buttonText">The button text.</param>
        /// <param name="afterHideCallback">Callback done after the dialog has been dismissed.</param>
        /// <returns></returns>
        Task ShowMessage(string message, string title, string buttonText, Action afterHideCallback);

        /// <summary>
        /// Shows a message dialog with a confirm and cancel button.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="title">The title.</param>
        /// <param name="buttonConfirmText">The confirm button text.</param>
        /// <param name="buttonCancelText">The cancel button text.</param>
        /// <param name="afterHideCallback">Callback done after the dialog has been dismissed.</param>
        /// <returns></returns>
        Task<bool> ShowMessage(string message, string title, string buttonConfirmText, string buttonCancelText,
            Action<bool> afterHideCallback);

        /// <summary>
        /// Shows a message box.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="title">The title.</param>
        /// <returns></returns>
        Task ShowMessageBox(string message, string title);
        #endregion
    }
}
