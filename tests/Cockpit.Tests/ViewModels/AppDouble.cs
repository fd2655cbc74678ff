/*
 * Implements six app-side service interfaces in one object and registers it for all six in
 * SimpleIoc.Default, so view models resolved afterwards call into it. Texts come back as their
 * keys, so tests compare against keys such as err_login_failed. Navigation, going back, recorded
 * messages and errors, custom dialog keys and opened URLs are all appended to Shown, which gives
 * tests one ordered log to wait on. The input dialog is filled from Input and confirmed, and
 * consent dialogs are ticked. Members without test behaviour throw NotSupportedException, so a
 * view model that calls one fails instead of receiving a default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.Cockpit.Core.Extensions;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Vienna.Core.Services;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;

namespace Cockpit.Tests.ViewModels
{
    /// <summary>
    /// What the app (App) and its activity (MainActivity) give the view models, and the user at its
    /// dialogs: texts shown by their keys, navigation and dialogs recorded, the input dialog
    /// answered with <see cref="Input"/>, every consent and invitation accepted, every device
    /// compatible.
    /// </summary>
    internal sealed class AppDouble : ITranslationService, IOBNavigationService, IOBDialogService, IDeviceCompatibilityService,
        ISystemService, IDeviceInformationService
    {
        /// <summary>
        /// An ordered log. Tests read its last entry or, as the password-reset test does, the entry
        /// before it.
        /// </summary>
        public readonly List<string> Shown = new List<string>();
        /// <summary>
        /// The text given to the input dialog; it stays null unless a test sets it.
        /// </summary>
        public string Input;

        /// <summary>
        /// Each factory returns this object, so all six interfaces resolve to the same instance and
        /// share Shown.
        /// </summary>
        public void Register()
        {
            SimpleIoc.Default.Register<ITranslationService>(() => this);
            SimpleIoc.Default.Register<IOBNavigationService>(() => this);
            SimpleIoc.Default.Register<IOBDialogService>(() => this);
            SimpleIoc.Default.Register<IDeviceCompatibilityService>(() => this);
            SimpleIoc.Default.Register<ISystemService>(() => this);
            SimpleIoc.Default.Register<IDeviceInformationService>(() => this);
        }

        /// <summary>
        /// Returns the key unchanged, so error texts such as err_password_wrong appear in Shown as
        /// keys.
        /// </summary>
        public string TranslateFromAppDb(string textItemId) => textItemId;
        public string GetRemoteConfigurationTranslationPreset(string text) => text;
        public string TranslateFromRemoteConfiguration(string textItemId) => throw new NotSupportedException();
        public List<KeyValuePair<string, string>> GetCountryList() => throw new NotSupportedException();
        public List<KeyValuePair<string, string>> GetLanguageList() => throw new NotSupportedException();
        public string GetRemoteConfigurationTranslation(UneDeviceType deviceType, int xmlId, RemoteConfigurationTypeEnum? type) => throw new NotSupportedException();
        public string GetRemoteConfigurationTranslation(string key) => throw new NotSupportedException();

        /// <summary>
        /// Add and remove do nothing, so subscribers are dropped and PropertyChanged is never
        /// raised.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        public string CurrentPageKey { get; private set; }
        public bool SingleInstanceNavigation { get; set; }
        public Dictionary<string, Type> Pages { get; set; }
        public object Parameter { get; private set; }
        /// <summary>
        /// Records the key as the current page and in Shown; no page is created.
        /// </summary>
        public Task NavigateTo(string pageKey) => Show(CurrentPageKey = pageKey);
        public Task NavigateTo(string pageKey, object parameter)
        {
            // Stored before the key is recorded, so a test can read it as soon as Last shows the
            // page. It keeps its value until the next call that passes a parameter.
            Parameter = parameter;
            return NavigateTo(pageKey);
        }
        /// <summary>
        /// Recorded as the literal entry back; CurrentPageKey is left unchanged.
        /// </summary>
        public Task GoBack() => Show("back");
        public void SetSideMenuNavigationState(string pageKey, SideMenuNavigationState state) => throw new NotSupportedException();
        public SideMenuNavigationState GetSideMenuNavigationState(string pageKey) => throw new NotSupportedException();

        /// <summary>
        /// The input dialog takes <see cref="Input"/> and is confirmed; a consent is accepted.
        /// </summary>
        public Task<DialogResult> ShowCustomDialogWithViewModel(string dialogKey, object viewModel, params object[] parameters)
        {
            Shown.Add(dialogKey);
            // A consent layout is ticked as accepted and the dialog answers Accepted.
            if (viewModel is ConsentLayoutViewModel consent)
            {
                consent.IsConsentAccepted = true;
                return Task.FromResult(DialogResult.Accepted);
            }
            // Any other view model is cast to the input dialog's type; a different type throws
            // InvalidCastException. Input is copied in and Ok executed, as a user typing and
            // confirming would, and then Continue is returned.
            var input = (OBDialogInputViewModel)viewModel;
            input.Input = Input;
            input.Ok.Execute(null);
            return Task.FromResult(DialogResult.Continue);
        }

        /// <summary>
        /// Only the message text is recorded; the title and button are ignored and
        /// afterHideCallback is never run.
        /// </summary>
        public Task ShowError(string message, string title, string buttonText, Action afterHideCallback) => Show(message);
        public Task<DialogResult> ShowCustomDialog(string dialogKey) => throw new NotSupportedException();
        /// <summary>
        /// Records the dialog key and answers Yes for every custom dialog.
        /// </summary>
        public Task<DialogResult> ShowCustomDialog(string dialogKey, params object[] parameters)
        {
            Shown.Add(dialogKey);
            return Task.FromResult(DialogResult.Yes);
        }
        public Task<SelectionDialogResult> ShowSelectionDialog(IList itemSource, string title, string okButtonText, string cancelButtonText, object preSelectedItem = null,
            string displayMemberPath = null, bool okButtonIsLight = false, bool cancelButtonIsLight = true, string description = "", bool useSearchBar = false,
            bool useOkButtonOnly = false, bool selectionRequired = false, string searchBarPlaceHolder = "") => throw new NotSupportedException();
        public Task<DialogResult> ShowDialog(string title, string message, string cancelButtonText, string yesButtonText = null, string noButtonText = null,
            bool cancelButtonIsLight = false, bool yesButtonIsLight = false, bool noButtonIsLight = false, DialogMessageType dialogMessageType = DialogMessageType.Default)
            => throw new NotSupportedException();
        public void CloseDialog() => throw new NotSupportedException();
        public Task ShowError(Exception error, string title, string buttonText, Action afterHideCallback) => throw new NotSupportedException();
        public Task ShowMessage(string message, string title) => throw new NotSupportedException();
        /// <summary>
        /// As with ShowError, only the message is recorded and the callback is not called.
        /// </summary>
        public Task ShowMessage(string message, string title, string buttonText, Action afterHideCallback) => Show(message);
        public Task<bool> ShowMessage(string message, string title, string buttonConfirmText, string buttonCancelText, Action<bool> afterHideCallback)
            => throw new NotSupportedException();
        public Task ShowMessageBox(string message, string title) => throw new NotSupportedException();

        public Task DownloadDeviceCompatibilityListAsync(System.Threading.CancellationToken cancellationToken = default) => throw new NotSupportedException();
        /// <summary>
        /// Reports every device as compatible.
        /// </summary>
        public Task<bool> IsDeviceCompatibleAsync(OBDevice device) => Task.FromResult(true);

        /// <summary>
        /// Records the URL in Shown instead of opening a browser.
        /// </summary>
        public void OpenUrlWithBrowser(string url) => Shown.Add(url);
        public void IdleSettings(bool enableIdle) => throw new NotSupportedException();
        public Task<bool> RequestConnectivityPermissionsAsync() => throw new NotSupportedException();
        public bool CheckSystemVersion(int major, int minor) => throw new NotSupportedException();

        /// <summary>
        /// A fixed version string, so code reading it sees the same value in every test.
        /// </summary>
        public string Version => "1.0";

        /// <summary>
        /// Returns an already completed task, so awaiting a navigation or message continues
        /// straight on.
        /// </summary>
        private Task Show(string what)
        {
            Shown.Add(what);
            return Task.CompletedTask;
        }
    }
}
