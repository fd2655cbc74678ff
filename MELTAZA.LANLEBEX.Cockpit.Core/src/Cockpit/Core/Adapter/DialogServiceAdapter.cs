/*
 * Exposes an injected dialog service through IDialogServiceAdapter by forwarding every call to it
 * unchanged and returning its task, so callers get the underlying service's results and
 * completion. The adapter keeps no state of its own besides that one service reference, which is
 * set once in the constructor.
 */
using System.Collections;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Views;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Services;
using System;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Adapter {
	/// <summary>
	/// Implementation of <see cref="IDialogServiceAdapter"/> using the internal dialog service
	/// </summary>
	public class DialogServiceAdapter : IDialogServiceAdapter {
		readonly OBDialogService dialogService;

		/// <summary>
		/// Creates the adapter for the given dialog service.
		/// </summary>
		public DialogServiceAdapter( IDialogService dialogService)
		{
			// The as cast yields null when the injected service is not an OBDialogService; the
			// field then stays null and every adapter call throws NullReferenceException.
			this.dialogService = dialogService as OBDialogService;
		}

		#region IDialogServiceAdapter

		public Task<DialogResult> ShowDialog(string title, string message, string cancellButtonText, string yesButtonText = null, string noButtonText = null, bool cancelButtonIsLight = false, bool yesButtonIsLight = false, bool noButtonIsLight = false)
		{
			// The adapter always passes DialogMessageType.Normal, so callers cannot pick another
			// message type through this method.
			return dialogService.ShowDialog(title, message, cancellButtonText, yesButtonText, noButtonText, cancelButtonIsLight, yesButtonIsLight, noButtonIsLight,DialogMessageType.Normal);
		}

		public void RegisterDialog(string key, Type dialogType)
		{
			dialogService.RegisterDialog(key,  dialogType);
		} 

		public Task<DialogResult> ShowCustomDialog(string dialogKey)
		{
			return dialogService.ShowCustomDialog(dialogKey);
		}

		/// <summary>
		/// A call with no extra arguments binds to the single-argument overload above, because C#
		/// prefers the form without params expansion.
		/// </summary>
		public Task<DialogResult> ShowCustomDialog(string dialogKey, params object[] parameters)
		{
			return dialogService.ShowCustomDialog(dialogKey, parameters);
		}

		public Task ShowError(string message, string title, string buttonText, Action afterHideCallback){
			return dialogService.ShowError (message, title, buttonText, afterHideCallback);
		}

		public Task ShowError(Exception error, string title, string buttonText, Action afterHideCallback) {
			return dialogService.ShowError(error, title, buttonText, afterHideCallback);
		}

		public Task ShowMessage(string message, string title)
		{
			return dialogService.ShowMessage(message,title);
		}

		public Task ShowMessage(string message, string title, string buttonText, Action afterHideCallback)
		{
			return dialogService.ShowMessage(message, title, buttonText, afterHideCallback);
		}

		/// <summary>
		/// Unlike the other ShowMessage overloads, this one returns the underlying service's bool
		/// result and hands the callback an Action&lt;bool&gt;.
		/// </summary>
		public Task<bool> ShowMessage(string message, string title, string buttonConfirmText, string buttonCancelText, Action<bool> afterHideCallback)
		{
			return dialogService.ShowMessage(message, title, buttonConfirmText, buttonCancelText, afterHideCallback);
		}

		public Task ShowMessageBox(string message, string title)
		{
			return dialogService.ShowMessageBox(message, title);
		}

		/// <summary>
		/// The cancel button defaults to light here, while ShowDialog defaults all its buttons to
		/// non-light.
		/// </summary>
		public Task<SelectionDialogResult> ShowSelectionDialog(IList itemSource, string title, string okButtonText, string cancelButtonText, object preSelectedItem = null,
			string displayMemberPath = null, bool okButtonIsLight = false, bool cancelButtonIsLight = true)
		{
			return dialogService.ShowSelectionDialog(itemSource, title, okButtonText, cancelButtonText, preSelectedItem,displayMemberPath, okButtonIsLight, cancelButtonIsLight);
		}
		#endregion
	}
}
