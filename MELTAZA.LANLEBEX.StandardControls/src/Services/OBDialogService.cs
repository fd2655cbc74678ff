/*
 * Routes every dialog request to the BasicPage currently on screen, found by casting the main page
 * to a MasterDetailPage, its Detail to a NavigationPage and that page's CurrentPage to a
 * BasicPage. The error and message helpers all reduce to ShowDialog with one or two buttons and
 * run any callback after the dialog task completes. Custom dialogs are first registered by key in
 * a per-instance dictionary, then looked up by that key and shown with an optional view model and
 * parameters.
 */
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail;
using System;
using Xamarin.Forms;
using System.Collections;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace MELTAZA.LANLEBEX.StandardControls.Services
{
    public class OBDialogService : IOBDialogService
    {
        /// <summary>
        /// Filled only by RegisterDialog and read by the ShowCustomDialog overloads, so a key must
        /// be registered before it is shown.
        /// </summary>
        private readonly Dictionary<string, Type> customDialogsDictionary = new Dictionary<string, Type>();

        public Task<DialogResult> ShowDialog(
            string title,
            string message,
            string cancellButtonText,
            string yesButtonText = null,
            string noButtonText = null,
            bool cancelButtonIsLight = false,
            bool yesButtonIsLight = false,
            bool noButtonIsLight = false,
            DialogMessageType dialogMessageType = DialogMessageType.Neutral)
        {
            var page = GetCurrentBasicPage();
            return page.ShowDialog(title, message, cancellButtonText, yesButtonText, noButtonText, cancelButtonIsLight, yesButtonIsLight, noButtonIsLight, dialogMessageType);
        }

        public void CloseDialog()
        {
            var page = GetCurrentBasicPage();
            page.CloseDialog();
        }

        /// <summary>
        /// Assumes MainPage is a MasterDetailPage whose Detail is a NavigationPage showing a
        /// BasicPage; any other layout makes a cast throw InvalidCastException. ShowSelectionDialog
        /// and the private ShowCustomDialog repeat this chain inline.
        /// </summary>
        BasicPage GetCurrentBasicPage()
        {
            return (BasicPage)((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).CurrentPage;
        }

        public Task<SelectionDialogResult> ShowSelectionDialog(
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
            string searchBarPlaceHolder = "")
        {
            var currentPage = (BasicPage)((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).CurrentPage;
            return currentPage.ShowSelectionDialog(itemSource, title, okButtonText, cancelButtonText,
                preSelectedItem, displayMemberPath, okButtonIsLight, cancelButtonIsLight, description, useSearchBar, useOkButtonOnly, selectionRequired, searchBarPlaceHolder);
        }

        /// <summary>
        /// Only the cancel button text is given, so the dialog has a single button; the callback
        /// runs once the awaited dialog finishes.
        /// </summary>
        public async Task ShowError(string message, string title, string buttonText, Action afterHideCallback)
        {
            await ShowDialog(title, message, buttonText);
            afterHideCallback?.Invoke();
        }

        public async Task ShowError(Exception error, string title, string buttonText, Action afterHideCallback)
        {
            // Exception.ToString yields the type, message and stack trace, so all of them appear
            // in the dialog body.
            await ShowDialog(title, error.ToString(), buttonText);
            afterHideCallback?.Invoke();
        }

        public Task ShowMessage(string message, string title)
        {
            return ShowDialog(title, message, "Ok");
        }

        public async Task ShowMessage(string message, string title, string buttonText, Action afterHideCallback)
        {
            await ShowDialog(title, message, buttonText);
            afterHideCallback?.Invoke();
        }

        /// <summary>
        /// The confirm text becomes the yes button and the cancel text the cancel button. The
        /// callback receives the same bool the task returns, true only when the result equals
        /// DialogResult.Ok, and runs before the task completes.
        /// </summary>
        public Task<bool> ShowMessage(string message, string title, string buttonConfirmText, string buttonCancelText, Action<bool> afterHideCallback)
        {
            return Task.Run(async () =>
            {
                DialogResult res = await ShowDialog(title, message, buttonCancelText, buttonConfirmText);
                var result = res == DialogResult.Ok;
                afterHideCallback?.Invoke(result);
                return result;
            });
        }

        public Task ShowMessageBox(string message, string title)
        {
            return ShowDialog(title, message, "OK");
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException for a key that is already present, so each key
        /// can be registered once per service instance.
        /// </summary>
        public void RegisterDialog(string key, Type dialogType)
        {
            customDialogsDictionary.Add(key, dialogType);
        }


        public Task<DialogResult> ShowCustomDialog(string dialogKey)
        {
            // An unregistered key makes the indexer throw KeyNotFoundException before any page is
            // looked up.
            var dialogType = customDialogsDictionary[dialogKey];
            return ShowCustomDialog(dialogType);
        }

        public Task<DialogResult> ShowCustomDialog(string dialogKey, params object[] parameters)
        {
            var dialogType = customDialogsDictionary[dialogKey];
            return ShowCustomDialog(dialogType, null, parameters);
        }

        public Task<DialogResult> ShowCustomDialogWithViewModel(string dialogKey, object viewModel, params object[] parameters)
        {
            var dialogType = customDialogsDictionary[dialogKey];
            return ShowCustomDialog(dialogType, viewModel, parameters);
        }

        /// <summary>
        /// All custom-dialog overloads end here; viewModel stays null unless
        /// ShowCustomDialogWithViewModel passed one.
        /// </summary>
        Task<DialogResult> ShowCustomDialog(Type dialogType, object viewModel = null, params object[] parameters)
        {
            var page = (BasicPage)((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).CurrentPage;
            return page.ShowCustomDialog(dialogType, viewModel, parameters);
        }
    }
}
