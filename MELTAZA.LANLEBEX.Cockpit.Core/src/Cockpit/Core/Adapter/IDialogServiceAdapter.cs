using System.Collections;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using System;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Adapter
{
	/// <summary>
	/// Dialog service adapter interface
	/// </summary>
	public interface IDialogServiceAdapter
	{
		/// <summary>
		/// Registers the dialog with the given key and type.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="dialogType">Type of the dialog.</param>
		void RegisterDialog(string key, Type dialogType);

		/// <summary>
		/// Shows a custom dialog according to the <paramref name="dialogKey" />
		/// </summary>
		/// <param name="dialogKey">The key of the dialog.</param>
		Task<DialogResult> ShowCustomDialog(string dialogKey);

		/// <summary>
		/// Shows a custom dialog according to the <paramref name="dialogKey" />
		/// </summary>
		/// <param name="dialogKey">The key of the dialog.</param>
		/// <param name="parameters">Optional arguments for the custom dialog.</param>
		Task<DialogResult> ShowCustomDialog(string dialogKey, params object[] parameters);

		/// <summary>
		/// Shows a modal confirmation dialog with two yes/no buttons
		/// </summary>
		/// <param name="title">The title of the dialog.</param>
		/// <param name="message">The message.</param>
		/// <param name="cancellButtonText">the text which should be show on the cancell button</param>
		/// <param name="yesButtonText">the text which should be shown on the confirmation button;
		/// if <value>null</value> the default value will be used</param>
		/// <param name="noButtonText">the text which should be shown on the negative button;
		/// if <value>null</value> the button will be hidden</param>
		/// <param name="cancelButtonIsLight"><value>true</value> if the cancel button should have the light color;
		/// otherwise <value>false</value> (<value>false</value> is default)</param>
		/// <param name="yesButtonIsLight"><value>true</value> if the yes button should have the light color;
		/// otherwise <value>false</value> (<value>false</value> is default)</param>
		/// <param name="noButtonIsLight"><value>true</value> if the no button should have the light color;
		/// otherwise <value>false</value> (<value>false</value> is default)</param>
		/// <returns>
		/// The dialogresult.
		/// </returns>
		Task<DialogResult> ShowDialog(string title, string message, string cancellButtonText, string yesButtonText = null, string noButtonText = null, bool cancelButtonIsLight = false, bool yesButtonIsLight = false, bool noButtonIsLight = false);

		/// <summary>
		/// Shows the error message to the user.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="title">The title of the dialog.</param>
		/// <param name="buttonText">Text shown on user dismiss button.</param>
		/// <param name="afterHideCallback">The optional action to perform after the message box has disappeared.</param>
		Task ShowError(string message, string title, string buttonText, Action afterHideCallback);

		/// <summary>
		/// Shows the error message to the user.
		/// </summary>
		/// <param name="error">The exception.</param>
		/// <param name="title">The title of the dialog.</param>
		/// <param name="buttonText">Text shown on user dismiss button.</param>
		/// <param name="afterHideCallback">The optional action to perform after the message box has disappeared.</param>
		Task ShowError(Exception error, string title, string buttonText, Action afterHideCallback);

		/// <summary>
		/// Shows the message.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="title">The title of the dialog.</param>
		/// <returns></returns>
		Task ShowMessage(string message, string title);

		/// <summary>
		/// Shows the message.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="title">The title of the dialog.</param>
		/// <param name="buttonText">Text shown on user dismiss button</param>
		/// <param name="afterHideCallback">The optional action to perform after the message box has disappeared.</param>
		Task ShowMessage(string message, string title, string buttonText, Action afterHideCallback);


		/// <summary>
		/// Shows the message with option to cancell.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="title">The title of the dialog.</param>
		/// <param name="buttonConfirmText">The button confirm text</param>
		/// <param name="buttonCancelText">The button cancel text</param>
		/// <param name="afterHideCallback">The optional action to perform after the message box has disappeared.</param>
		Task<bool> ShowMessage(string message, string title, string buttonConfirmText, string buttonCancelText, Action<bool> afterHideCallback);
			
		/// <summary>
		/// Shows the message box.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="title">The title of the dialog.</param>
		/// <returns></returns>
		Task ShowMessageBox(string message, string title);

		/// <summary>
		/// Shows the selection dialog with OK and Cancel button and a custom list.
		/// </summary>
		/// <param name="itemSource">The items which should be displayed in the selection</param>
		/// <param name="title">The title</param>
		/// <param name="okButtonText">The ok button</param>
		/// <param name="cancelButtonText">The cancel button text</param>
		/// <param name="preSelectedItem">the selected Item</param>
		/// <param name="displayMemberPath">The display member path of the item property</param>
		/// <param name="okButtonIsLight"><value>true</value> if the ok button should have the light color;
		/// otherwise <value>false</value> (<value>false</value> is default)</param>
		/// <param name="cancelButtonIsLight"><value>true</value> if the cancel button should have the light color;
		/// otherwise <value>false</value> (<value>true</value> is default)</param>
		/// <returns>the selection dialog result including the dialog result selected index, selected item and displaymemberpath</returns>
		Task<SelectionDialogResult> ShowSelectionDialog(IList itemSource, string title, string okButtonText, string cancelButtonText, object preSelectedItem = null,
			string displayMemberPath = null, bool okButtonIsLight = false, bool cancelButtonIsLight = true);

	}
}
