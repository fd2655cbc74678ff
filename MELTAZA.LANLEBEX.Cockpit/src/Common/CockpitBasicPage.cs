/*
 * Base page that binds a BasicPageViewModel and mirrors its state onto the inherited page chrome:
 * the busy overlay, a deep-sleep overlay with a wake button, and an info bar describing the
 * selected device's warnings. View-model property changes arrive in ViewModelOnPropertyChanged,
 * are moved onto the UI thread, and are routed by property name to DisplayInfoBar,
 * SetBasicPageBusy or DeepSleepModeStateMachine. OnAppearing first asks for language, country and
 * usage consent whenever one of those settings is missing, and only then runs the base appearing
 * logic and refreshes the busy, info bar and deep-sleep state. Whether the info bar detail is
 * expanded is held in a static field, so every page instance shares it. The page also reports
 * visits and time on page to UserMetrics.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Localization;
using MELTAZA.LANLEBEX.Cockpit.Views.AppUsageConsent;
using MELTAZA.LANLEBEX.Cockpit.Views.StatusBar;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Utilities;
using MELTAZA.LANLEBEX.StandardControls.Dialogs.SelectionDialog;
using MELTAZA.LANLEBEX.StandardControls.Extensions;
using MELTAZA.LANLEBEX.StandardControls.Localization;
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail;
using ISystemService = MELTAZA.LANLEBEX.Vienna.Core.Services.ISystemService;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Common
{
    public abstract class CockpitBasicPage : BasicPage
    {
        /// <summary>
        /// Started in the constructor and stopped in OnDisappearing; its elapsed time is the value
        /// reported to UserMetrics.
        /// </summary>
        private readonly Stopwatch timeOnPage;

        private readonly BasicPageViewModel viewModel;

        /// <summary>
        /// Static, so the expanded or collapsed state of the info bar detail carries over from one
        /// page to the next; it starts expanded and is changed both by the user's taps and by the
        /// battery-warning rules below.
        /// </summary>
        private static bool infoBarDetailSectionIsExpanded = true;

        private readonly ISettingsService settings;

        private readonly ISystemService systemService;

        private readonly ITranslationService translationService;

        private readonly ILocalize localizer;

        /// <summary>
        /// Set while the usage-consent dialog is being awaited; OnAppearing checks it so a repeated
        /// appearance does not start the setup sequence a second time.
        /// </summary>
        private bool isAppUsageConsentOpen;

        /// <summary>
        /// Opt-in switch: DeepSleepModeStateMachine drives the overlay only when this is set. The
        /// getter is private, so only this class reads it.
        /// </summary>
        public bool DeepSleepModeSupport
        {
            private get;
            set;
        }

        protected CockpitBasicPage()
        {
            // The view model is bound before the handler is attached, and the handler then
            // receives every later property change.
            viewModel = ViewModelBinder.BindViewModel<BasicPageViewModel>(this);
            viewModel.PropertyChanged += ViewModelOnPropertyChanged;
            StatusBarContentView = new StatusBarView();
            timeOnPage = new Stopwatch();
            // Time on page is measured from construction, not from the first OnAppearing.
            timeOnPage.Start();
            UserMetrics.TrackVisitPage(GetType());
            base.NavigationBar.DeactivateEvvodorIconFunction = true;
            // These services are resolved once here; the methods below resolve other services
            // through SimpleIoc.Default when they need them.
            settings = ServiceLocator.Current.GetInstance<ISettingsService>();
            systemService = ServiceLocator.Current.GetInstance<ISystemService>();
            translationService = ServiceLocator.Current.GetInstance<ITranslationService>();
            localizer = ServiceLocator.Current.GetInstance<ILocalize>();
        }

        public override void DeviceOrientationDidChange(bool landscape)
        {
            base.DeviceOrientationDidChange(landscape);
            // The title bar is hidden in landscape and shown in portrait; OnAppearing applies the
            // same rule.
            SetTitleBarHidden(landscape);
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every reaction runs through IDispatcherService.InvokeOnUiThread, so a change raised
            // on any thread touches the page only on the UI thread.
            SimpleIoc.Default.GetInstance<IDispatcherService>().InvokeOnUiThread(delegate
            {
                switch (e.PropertyName)
                {
                    case "Busy":
                        // When AutoShowStateBusy is false the Busy change is ignored, leaving the
                        // overlay to the subclass.
                        if (AutoShowStateBusy)
                        {
                            SetBasicPageBusy(viewModel.Busy, viewModel.BusyText);
                            return;
                        }
                        break;
                    case "AppIsOnline":
                        if (AutoShowStateOffline)
                        {
                            SetBasicPageOfflineState();
                        }
                        // An online/offline change re-derives whether the detail section should be
                        // expanded and, on pages that show the info bar, asks the view model to
                        // re-check device errors and maintenance.
                        CockpitBasicPage.infoBarDetailSectionIsExpanded = ShowExpandedIfBatteryWarningNotSetOrNot();
                        if (ShowInfoBar)
                        {
                            viewModel.CheckDeviceErrorStateAndMaintenance();
                        }
                        return;
                    case "DeepSleepMode":
                        DeepSleepModeStateMachine();
                        return;
                    case "BatteryPercentage":
                        // Re-arms the reminders as the battery recovers. Example: at or below the
                        // upper threshold but above the lower one, only the lower reminder is
                        // re-armed, so it can fire again if the level drops further; above the
                        // upper threshold both are re-armed; at or below the lower threshold
                        // nothing is re-armed here.
                        if (viewModel.IsBatteryLevelLessThanOrEqualToUpperGX4BatteryLowReminderThreshold())
                        {
                            if (!viewModel.IsBatteryLevelLessThanOrEqualToLowerGX4BatteryLowReminderThreshold())
                            {
                                SetSelectedDeviceBatteryLowReminder(true);
                            }
                        }
                        else
                        {
                            SetSelectedDeviceBatteryLowReminder(true, true);
                        }
                        if (viewModel.DeviceStateMessage.Equals(DeviceStateMessage.BatteryWarning))
                        {
                            // A pending reminder forces the detail open so the user sees the full
                            // battery warning.
                            if (ShowBatteryLowReminder())
                            {
                                CockpitBasicPage.infoBarDetailSectionIsExpanded = true;
                            }
                            DisplayInfoBar(viewModel.DeviceStateMessage);
                        }
                        return;
                    case "DeviceStateMessage":
                        // Any message other than a battery warning is shown expanded; a battery
                        // warning stays collapsed unless the detail is already open or a reminder
                        // is pending.
                        CockpitBasicPage.infoBarDetailSectionIsExpanded = ShowExpandedIfBatteryWarningNotSetOrNot();
                        DisplayInfoBar(viewModel.DeviceStateMessage);
                        return;
                    case "ConnectionState":
                        // Connection changes matter for the Error case, whose text and button
                        // depend on whether ConnectionState is BluetoothState.Connected.
                        if (ShowInfoBar)
                        {
                            DisplayInfoBar(viewModel.DeviceStateMessage);
                        }
                        return;
                }
            });
        }

        public override void OnBusyIndicationButtonClicked(object sender, EventArgs args)
        {
            // This class shows the busy button only for deep sleep (see
            // DeepSleepModeStateMachine), and a click asks the view model to leave that mode.
            viewModel.OnDeactivateDeepSleepModeButtonClicked();
        }

        /// <summary>
        /// Updates the selected device's reminder flags, and a null argument leaves that flag
        /// untouched. The device is saved on a background task only when a flag actually changed:
        /// passing true for a flag that is already true saves nothing. Nothing happens when no
        /// device is selected.
        /// </summary>
        private void SetSelectedDeviceBatteryLowReminder(bool? showLowerBatteryLowReminder = null, bool? showUpperBatteryLowReminder = null)
        {
            bool deviceChanged = false;
            if (showLowerBatteryLowReminder.HasValue && viewModel.SelectedDevice != null && (!viewModel.SelectedDevice.ShowLowerBatteryLowReminder.HasValue || !viewModel.SelectedDevice.ShowLowerBatteryLowReminder.Value.Equals(showLowerBatteryLowReminder)))
            {
                viewModel.SelectedDevice.ShowLowerBatteryLowReminder = showLowerBatteryLowReminder;
                deviceChanged = true;
            }
            if (showUpperBatteryLowReminder.HasValue && viewModel.SelectedDevice != null && (!viewModel.SelectedDevice.ShowUpperBatteryLowReminder.HasValue || !viewModel.SelectedDevice.ShowUpperBatteryLowReminder.Value.Equals(showUpperBatteryLowReminder)))
            {
                viewModel.SelectedDevice.ShowUpperBatteryLowReminder = showUpperBatteryLowReminder;
                deviceChanged = true;
            }
            if (deviceChanged)
            {
                Task.Run(() => SimpleIoc.Default.GetInstance<ICockpitDeviceService>().SaveDevice(viewModel.SelectedDevice));
            }
        }

        /// <summary>
        /// True when the battery is in a band whose reminder is still armed. At or below the lower
        /// threshold only the lower flag counts; above it but at or below the upper threshold only
        /// the upper flag counts. A null flag counts as not armed.
        /// </summary>
        private bool ShowBatteryLowReminder()
        {
            bool result = false;
            if (viewModel.IsBatteryLevelLessThanOrEqualToLowerGX4BatteryLowReminderThreshold())
            {
                if (viewModel.SelectedDevice?.ShowLowerBatteryLowReminder.HasValue == true && viewModel.SelectedDevice.ShowLowerBatteryLowReminder.Value)
                {
                    result = true;
                }
            }
            else if (viewModel.IsBatteryLevelLessThanOrEqualToUpperGX4BatteryLowReminderThreshold() && viewModel.SelectedDevice?.ShowUpperBatteryLowReminder.HasValue == true && viewModel.SelectedDevice.ShowUpperBatteryLowReminder.Value)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Returns false only for a battery warning whose detail is not already shown and that has
        /// no pending reminder; every other message yields true.
        /// </summary>
        private bool ShowExpandedIfBatteryWarningNotSetOrNot()
        {
            return !viewModel.DeviceStateMessage.Equals(DeviceStateMessage.BatteryWarning) || InfoBarDetailShow || ShowBatteryLowReminder();
        }

        /// <summary>
        /// Maps a DeviceStateMessage to translation keys, a text color and an icon code, then
        /// passes them to the overload below. A value without a case leaves the bar unchanged.
        /// </summary>
        private void DisplayInfoBar(DeviceStateMessage warning)
        {
            // A non-empty CustomName takes precedence over Name, and with no selected device the
            // format argument is an empty string.
            string GetSelectedDeviceName()
            {
                if (viewModel.SelectedDevice == null)
                {
                    return string.Empty;
                }
                if (!string.IsNullOrEmpty(viewModel.SelectedDevice.CustomName))
                {
                    return viewModel.SelectedDevice.CustomName;
                }
                return viewModel.SelectedDevice.Name;
            }
            // textColor goes with the error icon and textColor2 with the warning icon.
            Color textColor = Color.FromHex("EA634B");
            Color textColor2 = Color.FromHex("E1B006");
            switch (warning)
            {
                case DeviceStateMessage.NoWarning:
                    // NoWarning hides both the bar and its detail.
                    base.InfoBarShow = false;
                    base.InfoBarDetailShow = false;
                    break;
                case DeviceStateMessage.Error:
                    // For devices that pass either device check, the error text depends on the
                    // link. When connected, a button runs PerformComponentTestCommand and a
                    // follow-up line is appended; when not connected, there is no button and a
                    // disconnect note follows after a blank line.
                    if (viewModel.SelectedDevice != null && (viewModel.SelectedDevice.IsCLeg5() || viewModel.SelectedDevice.IsGeniumX4))
                    {
                        if (viewModel.ConnectionState == BluetoothState.Connected)
                        {
                            DisplayInfoBar("title_error_major", "msg_error_major_componenttest", textColor, "error", new object[1] { GetSelectedDeviceName() }, "msg_error_major_componenttest_button", new OBRelayCommand(viewModel.PerformComponentTestCommand), "msg_error_major_componenttest2");
                        }
                        else
                        {
                            DisplayInfoBar("title_error_major", "msg_error_major_componenttest", textColor, "error", new object[1] { GetSelectedDeviceName() }, null, null, "msg_error_disconnected", additionalNewLineBeforeKey2: true);
                        }
                    }
                    else
                    {
                        DisplayInfoBar("title_error_major", "msg_error_major", textColor, "error", new object[1] { GetSelectedDeviceName() });
                    }
                    break;
                case DeviceStateMessage.WarningErrorState:
                    DisplayInfoBar("title_error_minor", "msg_error_minor", textColor2, "warning", new object[1] { GetSelectedDeviceName() });
                    break;
                case DeviceStateMessage.ServiceDue:
                    DisplayInfoBar("title_service_due", "msg_service_due", textColor2, "warning", new object[1] { GetSelectedDeviceName() });
                    break;
                case DeviceStateMessage.Charging:
                    DisplayInfoBar("title_error_major", "msg_error_charging", textColor, "error");
                    break;
                case DeviceStateMessage.BatteryCritical:
                    DisplayInfoBar("title_error_major", "msg_error_batterycritical", textColor, "error", new object[1] { GetSelectedDeviceName() });
                    break;
                case DeviceStateMessage.OverheatedImminent:
                    DisplayInfoBar("title_error_minor", "msg_overheated_imminent", textColor2, "warning", new object[1] { GetSelectedDeviceName() });
                    break;
                case DeviceStateMessage.OverheatedLegShutDown:
                    DisplayInfoBar("title_error_major", "msg_error_overheated_safety", textColor, "error", new object[1] { GetSelectedDeviceName() });
                    break;
                case DeviceStateMessage.OverheatedFlexServiceRequired:
                    DisplayInfoBar("title_error_minor", "msg_service_overheated", textColor2, "warning", new object[1] { GetSelectedDeviceName() });
                    break;
                case DeviceStateMessage.BatteryWarning:
                    DisplayInfoBar("title_warning", "msg_battery", textColor2, "warning", new object[2] { viewModel.BatteryPercentage, GetSelectedDeviceName() });
                    // Showing the expanded warning while online uses up the reminder for the
                    // current band: at or below the lower threshold both flags are cleared, and in
                    // the upper band only the upper flag is cleared. The forced expansion
                    // therefore does not repeat until the BatteryPercentage handler re-arms it.
                    if (viewModel.AppIsOnline && InfoBarDetailShow)
                    {
                        if (viewModel.IsBatteryLevelLessThanOrEqualToLowerGX4BatteryLowReminderThreshold())
                        {
                            SetSelectedDeviceBatteryLowReminder(false, false);
                        }
                        else if (viewModel.IsBatteryLevelLessThanOrEqualToUpperGX4BatteryLowReminderThreshold())
                        {
                            bool? showUpperLowBatteryReminder = false;
                            SetSelectedDeviceBatteryLowReminder(null, showUpperLowBatteryReminder);
                        }
                    }
                    break;
                case DeviceStateMessage.ServicePrewarning:
                    {
                        // Whole days until NextService. Example: NextService five days after today
                        // gives "5", and a date in the past gives a negative number.
                        string text = ((viewModel.SelectedDevice != null) ? (viewModel.SelectedDevice.NextService - DateTime.Today).Days.ToString() : string.Empty);
                        DisplayInfoBar("title_warning", "msg_service_prewarning", textColor2, "warning", new object[2] { text, GetSelectedDeviceName() });
                        break;
                    }
                case DeviceStateMessage.ServiceDueV2:
                    DisplayInfoBar("title_error_minor", "msg_service_due", textColor2, "warning", new object[1] { GetSelectedDeviceName() });
                    break;
            }
        }

        /// <summary>
        /// Sets every info bar property in one place. The translated detail goes through
        /// string.Format only when arguments are given, and detailKey2 is appended after a line
        /// break, or after a blank line when additionalNewLineBeforeKey2 is set.
        /// </summary>
        private void DisplayInfoBar(string titleKey, string detailKey, Color textColor, string imageCode = null, object[] detailArguments = null, string buttonTextKey = null, ICommand buttonCommand = null, string detailKey2 = null, bool additionalNewLineBeforeKey2 = false)
        {
            InfoBarMessage = AppTranslate.Translate(titleKey);
            InfoBarDetailMessage = ((detailArguments == null) ? AppTranslate.Translate(detailKey) : string.Format(AppTranslate.Translate(detailKey), detailArguments));
            if (detailKey2 != null)
            {
                InfoBarDetailMessage = InfoBarDetailMessage + (additionalNewLineBeforeKey2 ? "\n\n" : "\n") + AppTranslate.Translate(detailKey2);
            }
            InfoBarTextColor = textColor;
            // For example, imageCode "error" loads
            // "MELTAZA.LANLEBEX.Cockpit.Resources.ic_error_symbol.png". An empty or null code means no
            // icon.
            InfoBarImage = ((!string.IsNullOrEmpty(imageCode)) ? ImageSource.FromResource("MELTAZA.LANLEBEX.Cockpit.Resources.ic_" + imageCode + "_symbol.png", (Assembly)null) : null);
            InfoBarNavigationImageCollapse = ImageSource.FromResource("MELTAZA.LANLEBEX.Cockpit.Resources.ic_button_less.png", (Assembly)null);
            InfoBarNavigationImageExpand = ImageSource.FromResource("MELTAZA.LANLEBEX.Cockpit.Resources.ic_button_more.png", (Assembly)null);
            // Without a button key, the previous button text and command are kept but the button
            // is hidden.
            if (buttonTextKey != null)
            {
                InfoBarDetailButtonText = AppTranslate.Translate(buttonTextKey);
                InfoBarDetailButtonClickCommand = buttonCommand;
            }
            InfoBarDetailButtonShow = buttonTextKey != null;
            InfoBarDetailIsAllowed = true;
            InfoBarShow = true;
            // Whether the detail is visible follows the shared static flag, not the caller.
            InfoBarDetailShow = infoBarDetailSectionIsExpanded;
        }

        public override void InfoBarDetailTappedByUser(bool isShown)
        {
            base.InfoBarDetailTappedByUser(isShown);
            // Records the user's expand/collapse choice in the shared flag, so later messages and
            // pages keep it.
            infoBarDetailSectionIsExpanded = isShown;
        }

        /// <summary>
        /// Subclass switches: the offline overlay is off by default, and the busy overlay and the
        /// info bar are on.
        /// </summary>
        protected virtual bool AutoShowStateOffline => false;

        protected virtual bool AutoShowStateBusy => true;

        protected virtual bool ShowInfoBar => true;

        /// <summary>
        /// Runs the first-start setup in the order language, country, usage consent, each step only
        /// when its setting is missing. While a dialog is open, the main content is disabled and
        /// menu sliding is blocked. If a selection dialog returns no item, the method returns
        /// early, leaving the content disabled and skipping the base appearing logic.
        /// </summary>
        protected override async void OnAppearing()
        {
            if (isAppUsageConsentOpen)
            {
                return;
            }
            ILocalize localize = SimpleIoc.Default.GetInstance<ILocalize>();
            if (string.IsNullOrEmpty(settings.SelectedLanguage))
            {
                base.MainContentView.IsEnabled = false;
                DisableMenuSliding = true;
                List<KeyValuePair<string, string>> list = LanguageTranslate.GetLanguagesList();
                string currentLanguage = localize.Language;
                // Preselects the entry whose Key equals the localizer's current language; if none
                // matches, the default pair is passed.
                KeyValuePair<string, string> defaultSelectedItem = list.FirstOrDefault((KeyValuePair<string, string> l) => l.Key == currentLanguage);
                OBSelectionDialog dlg = new OBSelectionDialog(list, translationService.TranslateFromAppDb("lbl_about_app_language"), translationService.TranslateFromAppDb("bt_ok"), "", defaultSelectedItem, "Value", useSearchBar: false, useOkButtonOnly: true, "", autoTurning: false, cancelButtonIsLight: false, noPageTurnsOnKeyboardOpen: false, "")
                {
                    CancelButtonIsLight = false,
                    UseSearchBar = false,
                    UseOkButtonOnly = true,
                    SelectionRequired = true
                };
                Task<SelectionDialogResult> selectionDialogTask = ShowSelectionDialog(dlg);
                SelectionDialogResult selectionDialogResult;
                if ((selectionDialogResult = await selectionDialogTask)?.SelectedItem == null)
                {
                    return;
                }
                // Languages are displayed by Value and stored by Key.
                settings.SelectedLanguage = ((KeyValuePair<string, string>)selectionDialogResult.SelectedItem).Key;
                if (!string.IsNullOrEmpty(settings.SelectedLanguage))
                {
                    DisableMenuSliding = false;
                }
                await settings.SaveChangesAsync();
                // The localizer switches language only after the choice has been saved.
                localize.Language = settings.SelectedLanguage;
                base.MainContentView.IsEnabled = true;
            }
            else
            {
                localize.Language = settings.SelectedLanguage;
            }
            if (string.IsNullOrEmpty(settings.SelectedCountryCode))
            {
                base.MainContentView.IsEnabled = false;
                DisableMenuSliding = true;
                // Countries are displayed by Key, with a search bar, and unlike languages are
                // stored by Value.
                OBSelectionDialog dlg = new OBSelectionDialog(CountryTranslate.GetCountryList(), translationService.TranslateFromAppDb("location"), translationService.TranslateFromAppDb("bt_ok"), "", null, "Key", useSearchBar: false, useOkButtonOnly: true, "", autoTurning: false, cancelButtonIsLight: false, noPageTurnsOnKeyboardOpen: false, "")
                {
                    CancelButtonIsLight = false,
                    UseSearchBar = true,
                    UseOkButtonOnly = true,
                    SelectionRequired = true,
                    SearchBarPlaceHolder = translationService.TranslateFromAppDb("choose_location")
                };
                Task<SelectionDialogResult> selectionDialogTask = ShowSelectionDialog(dlg);
                SelectionDialogResult selectionDialogResult;
                if ((selectionDialogResult = await selectionDialogTask)?.SelectedItem == null)
                {
                    return;
                }
                settings.SelectedCountryCode = ((KeyValuePair<string, string>)selectionDialogResult.SelectedItem).Value;
                if (!string.IsNullOrEmpty(settings.SelectedCountryCode))
                {
                    DisableMenuSliding = false;
                }
                await settings.SaveChangesAsync();
                // Once a country is known, activity-monitoring availability is checked again.
                await SimpleIoc.Default.GetInstance<IBackgroundService>().CheckActivityMonitoringAvailability();
                base.MainContentView.IsEnabled = true;
            }
            if (!settings.AppUsageConsentAccepted)
            {
                base.MainContentView.IsEnabled = false;
                DisableMenuSliding = true;
                isAppUsageConsentOpen = true;
                // Any result other than DialogResult.Accepted counts as declined, and the answer
                // is saved either way. A decline re-enables the content but keeps menu sliding
                // blocked, and because AppUsageConsentAccepted stays false the dialog returns on
                // the next OnAppearing.
                settings.AppUsageConsentAccepted = (await ShowCustomDialog(typeof(AppUsageConsent), new AppUsageConsentViewModel(systemService, translationService, localizer))) == DialogResult.Accepted;
                isAppUsageConsentOpen = false;
                if (settings.AppUsageConsentAccepted)
                {
                    DisableMenuSliding = false;
                }
                await settings.SaveChangesAsync();
                base.MainContentView.IsEnabled = true;
            }
            // Reached once language and country are set; a declined consent still gets here.
            base.OnAppearing();
            SetTitleBarHidden(StandardControls.Extensions.ContentPageExtension.Landscape);
            SetBasicPageBusy(viewModel.Busy, viewModel.BusyText);
            if (ShowInfoBar)
            {
                viewModel.CheckDeviceErrorStateAndMaintenance();
                // The bar is drawn here only when it is not already shown, so an existing bar is
                // not rebuilt on every appearance.
                if (!viewModel.DeviceStateMessage.Equals(DeviceStateMessage.NoWarning) && !InfoBarShow)
                {
                    DisplayInfoBar(viewModel.DeviceStateMessage);
                }
            }
            // Runs last so that a deep-sleep overlay overrides the busy state applied above.
            DeepSleepModeStateMachine();
        }

        protected override bool OnBackButtonPressed()
        {
            // While any setup step is incomplete, this returns false and leaves the back press to
            // the default handling instead of navigating.
            if (string.IsNullOrEmpty(settings.SelectedLanguage) || string.IsNullOrEmpty(settings.SelectedCountryCode) || !settings.AppUsageConsentAccepted)
            {
                return false;
            }
            IOBNavigationService navigationService = SimpleIoc.Default.GetInstance<IOBNavigationService>();
            // On a root page other than MYMODES_PAGE and HOME_PAGE with no dialog open, back goes
            // to the startup page if one is set, otherwise to the home page, and the press counts
            // as handled.
            if (base.IsRoot && navigationService.CurrentPageKey != "MYMODES_PAGE" && navigationService.CurrentPageKey != "HOME_PAGE" && !base.IsDialogActive)
            {
                MasterDetailApplication masterDetailApplication = (MasterDetailApplication)Application.Current;
                if (masterDetailApplication.MasterDetailNavigation.StartupPageKey != null)
                {
                    navigationService.NavigateTo(masterDetailApplication.MasterDetailNavigation.StartupPageKey);
                }
                else
                {
                    navigationService.NavigateTo(masterDetailApplication.MasterDetailNavigation.HomePageKey);
                }
                return true;
            }
            return base.OnBackButtonPressed();
        }

        protected override void OnDisappearing()
        {
            timeOnPage.Stop();
            // Reports the time since construction under the concrete page type's name.
            UserMetrics.TrackTimeOn(GetType().Name, timeOnPage.Elapsed);
            base.OnDisappearing();
        }

        private void SetBasicPageOfflineState()
        {
            if (viewModel.AppIsOnline)
            {
                base.BusyGrayOut = true;
                base.BusyShowActivityIndication = false;
                base.BusyShowText = false;
            }
            // The overlay is raised exactly when the app is offline.
            base.Busy = !viewModel.AppIsOnline;
        }

        /// <summary>
        /// CustomLoading shows only the grayed overlay, with no spinner or text; Loading and any
        /// other state show both. busyText is applied even when busy is false.
        /// </summary>
        private void SetBasicPageBusy(bool busy, string busyText)
        {
            bool busyShowActivityIndication = true;
            bool busyShowText = true;
            switch (viewModel.BusyState)
            {
                case KindOfBusyState.CustomLoading:
                    busyShowActivityIndication = false;
                    busyShowText = false;
                    break;
                case KindOfBusyState.Loading:
                default:
                    busyShowActivityIndication = true;
                    busyShowText = true;
                    break;
            }
            base.BusyGrayOut = true;
            base.BusyShowActivityIndication = busyShowActivityIndication;
            base.BusyShowText = busyShowText;
            base.BusyIndicationText = busyText;
            base.Busy = busy;
        }

        /// <summary>
        /// Active only when DeepSleepModeSupport is set. A selected device in deep sleep gets a
        /// grayed overlay with only the translated wake button; otherwise the button is cleared and
        /// the overlay lowered, which also clears any busy overlay because Busy is set directly.
        /// </summary>
        private void DeepSleepModeStateMachine()
        {
            if (!DeepSleepModeSupport)
            {
                return;
            }
            bool isInDeepSleep = viewModel.SelectedDevice != null && viewModel.SelectedDevice.DeepSleepMode;
            if (isInDeepSleep)
            {
                base.BusyGrayOut = true;
                base.BusyShowActivityIndication = false;
                base.BusyShowText = false;
                base.BusyButtonText = AppTranslate.Translate("action_deepsleep_off");
                base.BusyShowButton = true;
            }
            else
            {
                base.BusyButtonText = string.Empty;
                base.BusyShowButton = false;
            }
            base.Busy = isInDeepSleep;
        }
    }
}
