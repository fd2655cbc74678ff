/*
 * Boots the cockpit app and drives its slide-out navigation menu. The constructor points both
 * service lookups at one container and starts an asynchronous start-up that registers services,
 * configures the database, sets up languages, subscribes to device events and finally builds a
 * three-section menu. A database migration failure stops that start-up before any later service is
 * registered or any menu is built. After start-up, AppNavigationStateMachine is the one place that
 * shows, hides, enables and disables menu lines; it runs at menu creation, when the online state
 * or selected mode changes, and when the menu opens. A language change retitles sections and lines
 * and reloads the current page.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using DaldeMex.ConsentService;
using MELTAZA.LANLEBEX.Cockpit.Api;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthService;
using MELTAZA.LANLEBEX.Cockpit.Api.DeviceDataService;
using MELTAZA.LANLEBEX.Cockpit.Api.EnvironmentService;
using MELTAZA.LANLEBEX.Cockpit.Api.Persistence;
using MELTAZA.LANLEBEX.Cockpit.Api.RestService;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.Cockpit.Core.Exceptions;
using MELTAZA.LANLEBEX.Cockpit.Core.Manager;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Localization;
using MELTAZA.LANLEBEX.Cockpit.Services;
using MELTAZA.LANLEBEX.Cockpit.Views.AccountManagement;
using MELTAZA.LANLEBEX.Cockpit.Views.AccountSettings;
using MELTAZA.LANLEBEX.Cockpit.Views.ActivityData;
using MELTAZA.LANLEBEX.Cockpit.Views.ChangePassword;
using MELTAZA.LANLEBEX.Cockpit.Views.DeleteAccount;
using MELTAZA.LANLEBEX.Cockpit.Views.DeviceBindingWizard;
using MELTAZA.LANLEBEX.Cockpit.Views.ForgotPassword;
using MELTAZA.LANLEBEX.Cockpit.Views.Functions;
using MELTAZA.LANLEBEX.Cockpit.Views.GenericConsent;
using MELTAZA.LANLEBEX.Cockpit.Views.HeelHeight;
using MELTAZA.LANLEBEX.Cockpit.Views.Help;
using MELTAZA.LANLEBEX.Cockpit.Views.HistoricalActivityData;
using MELTAZA.LANLEBEX.Cockpit.Views.Home;
using MELTAZA.LANLEBEX.Cockpit.Views.ImprintInfo;
using MELTAZA.LANLEBEX.Cockpit.Views.Login;
using MELTAZA.LANLEBEX.Cockpit.Views.ManageComponents;
using MELTAZA.LANLEBEX.Cockpit.Views.MyModes;
using MELTAZA.LANLEBEX.Cockpit.Views.OrganisationConsent;
using MELTAZA.LANLEBEX.Cockpit.Views.Settings;
using MELTAZA.LANLEBEX.Cockpit.Views.SignUp;
using MELTAZA.LANLEBEX.Cockpit.Views.Status;
using MELTAZA.LANLEBEX.Cockpit.Views.Therapy;
using MELTAZA.LANLEBEX.Core;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Localization;
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail;
using MELTAZA.LANLEBEX.StandardControls.Services;
using MELTAZA.LANLEBEX.Storage.Core;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit
{
    public partial class App : MasterDetailApplication
    {
        /// <summary>
        /// Platform-specific registrations passed in by the constructor. InitializeIocContainer
        /// invokes them before registering any shared service, so a platform registration of
        /// IOBNavigationService is kept over the one built there.
        /// </summary>
        private readonly Action _initializePlatformIoc;
        /// <summary>
        /// Resolved in InitializeLocalization; it stays null if start-up stops at the database
        /// step, because localization is set up only after the container succeeds.
        /// </summary>
        private ILocalize _localizer;

        /// <summary>
        /// The platform hands in its registrations, which run first in InitializeIocContainer.
        /// </summary>
        public App(Action initializePlatformIoc)
        {
            InitializeComponent();
            // Must be stored before StartUp runs below, because StartUp invokes it first.
            _initializePlatformIoc = initializePlatformIoc;

            // The pages resolve through ServiceLocator, the device layers through DIProvider; both
            // read the one SimpleIoc.Default container.
            ServiceLocator.SetLocatorProvider(() => new SimpleIocServiceLocator(SimpleIoc.Default));
            DIProvider.Init(new DependencyRegistrationContainer());

            // StartUp is async void and is not awaited, so the constructor returns while
            // registration and menu building are still running.
            StartUp();
        }

        /// <summary>
        /// This is async void, so exceptions go to the main thread's loop.
        /// </summary>
        private async void StartUp()
        {
            // A false result means the database could not be migrated and the error alert is
            // already scheduled; returning here leaves localization, the device event
            // subscriptions and the menu unset.
            if (!await InitializeIocContainer())
            {
                return;
            }
            // Localization follows the container because ILocalize is registered there; dialogs
            // are configured next, before the menu and its pages are created below.
            InitializeLocalization();
            DialogConfiguration.InitializeDialogs();

            var deviceService = SimpleIoc.Default.GetInstance<ICockpitDeviceService>();
            // The compiler picks whichever DeviceServiceOnAppIsOnlineStateChanged overload matches
            // the event's delegate type: the bool one reruns the menu state machine, the EventArgs
            // one refreshes section titles.
            deviceService.AppIsOnlineStateChanged += DeviceServiceOnAppIsOnlineStateChanged;
            deviceService.CurrentlySelectedModeIndexChanged += DeviceServiceOnCurrentlySelectedModeIndexChanged;

            // Menu building is awaited last, after the event subscriptions are in place.
            await CreateMasterDetailAsync();
        }

        /// <summary>
        /// Resolves the localizer, subscribes to programmatic language changes and then sets the
        /// supported languages as two-letter ISO 639-1 codes.
        /// </summary>
        void InitializeLocalization()
        {
            _localizer = ServiceLocator.Current.GetInstance<ILocalize>();
            _localizer.LanguageChangedProgrammatically += LocalizerOnLanguageChangedProgrammatically;
            _localizer.LanguagListSet(new[]
            {
                "en", "de", "es", "fr", "it", "nl", "sv", "tr", "ja", "pt", "ru", "zh"
            });
        }

        /// <summary>
        /// Async void event handler. It first refreshes the three section titles, then retitles
        /// every menu line from its page key, then renavigates to the current page so its content
        /// is rebuilt in the new language. The translation keys in the switch mirror those used in
        /// CreateMasterDetailAsync; a page key missing from the switch keeps its old title.
        /// </summary>
        private async void LocalizerOnLanguageChangedProgrammatically(object sender, EventArgs e)
        {

            // Update section labels
            await UpdateSectionTitles();

            // SelectionLines is null until the menu exists; then only the title refresh and
            // renavigation are attempted.
            var selectionLines = SelectionLines;
            if (selectionLines != null)
            {
                foreach (var line in selectionLines)
                {

                    switch (line.PageKey)
                    {
                        case "HEEL_HEIGHT":
                            line.Title = AppTranslate.Translate("nav_heelheight");
                            break;
                        case "FUNCTIONS_PAGE":
                            line.Title = AppTranslate.Translate("nav_functions");
                            break;
                        case "SETTINGS":
                            line.Title = AppTranslate.Translate("nav_settings");
                            break;
                        case "STATUS":
                            line.Title = AppTranslate.Translate("nav_status");
                            break;
                        case "MANAGE_COMPONENTS":
                            line.Title = AppTranslate.Translate("nav_manage");
                            break;
                        case "IMPRINT_INFO":
                            line.Title = AppTranslate.Translate("nav_about");
                            break;
                        // THERAPY_PAGE uses lbl_training rather than a nav_ key, the same key it
                        // was added with.
                        case "THERAPY_PAGE":
                            line.Title = AppTranslate.Translate("lbl_training");
                            break;
                        case "MYMODES_PAGE":
                            line.Title = AppTranslate.Translate("nav_modes");
                            break;
                        case "HELP_PAGE":
                            line.Title = AppTranslate.Translate("nav_help");
                            break;
                        case "ACCOUNT_MANAGEMENT_PAGE":
                            line.Title = AppTranslate.Translate("nav_account_management");
                            break;
                        case "ACTIVITY_DATA":
                            line.Title = AppTranslate.Translate("nav_activity");
                            break;
                        case "HISTORICAL_ACTIVITY_DATA_PAGE":
                            line.Title = AppTranslate.Translate("nav_historical_activity");
                            break;
                    }
                }
            }

            // only need to reset the navigation stack
            var navService = ServiceLocator.Current.GetInstance<IOBNavigationService>();
            // Navigating to the key already shown reloads that page; with no current page, nothing
            // is reloaded.
            if (navService?.CurrentPageKey != null)
            {
                await navService.NavigateTo(navService.CurrentPageKey);
            }

        }

        /// <summary>
        /// Overload for events that carry plain EventArgs. It only refreshes section titles, and
        /// only when the sender is a DeviceService, so the device section title follows the
        /// selected device's name.
        /// </summary>
        private async void DeviceServiceOnAppIsOnlineStateChanged(object sender, EventArgs e)
        {
            if (sender is DeviceService)
            {
                await UpdateSectionTitles();
            }
        }

        /// <summary>
        /// Overload for events that carry the new online flag. The state machine changes menu
        /// lines, so it is marshalled to the UI thread through IDispatcherService; the sender must
        /// be an ICockpitDeviceService, since the direct cast throws InvalidCastException
        /// otherwise.
        /// </summary>
        private void DeviceServiceOnAppIsOnlineStateChanged(object sender, bool appIsOnline)
        {
            SimpleIoc.Default.GetInstance<IDispatcherService>().InvokeOnUiThread(() =>
            {
                var deviceService = (ICockpitDeviceService)sender;
                AppNavigationStateMachine(deviceService, appIsOnline);
            });
        }

        /// <summary>
        /// Reruns the state machine only when the app is online and the newly selected mode is the
        /// safety mode, passing appIsOnline as true because that was just checked. A non-device
        /// sender or an offline app is ignored.
        /// </summary>
        private void DeviceServiceOnCurrentlySelectedModeIndexChanged(object sender, EventArgs e)
        {
            var deviceService = sender as ICockpitDeviceService;

            if (deviceService != null && deviceService.AppIsOnline && deviceService.CurrentModeIsSafetyMode())
            {
                // Queued on the main thread because menu lines are UI state.
                Device.BeginInvokeOnMainThread(() =>
                {
                    AppNavigationStateMachine(deviceService, appIsOnline: true);
                });
            }
        }

        /// <summary>
        /// Each time the slide menu opens, the menu line states are recomputed from the current
        /// online state. The IsRegistered guard skips this when the device service has not been
        /// registered, which is the case when start-up stopped at the database step.
        /// </summary>
        public override void SlideMenuHasMoved(bool menuIsShown)
        {
            if (menuIsShown && SimpleIoc.Default.IsRegistered<ICockpitDeviceService>())
            {
                var deviceService = SimpleIoc.Default.GetInstance<ICockpitDeviceService>();
                AppNavigationStateMachine(deviceService,
                    deviceService.AppIsOnline);
            }
        }

        /// <summary>
        /// Chooses the first page and is the only caller here that forces loading the selection
        /// from the database. With a selected device, that device is made active before the keys
        /// are set, and MYMODES_PAGE opens with no home page; with none, HOME_PAGE becomes the home
        /// page and no startup page is set.
        /// </summary>
        private async Task InitialPage(MasterDetailNavigation navigation)
        {
            var deviceService = SimpleIoc.Default.GetInstance<ICockpitDeviceService>();

            // first check if we already have a device selected
            var selectedDevice = await deviceService.GetSelectedDevice(forceLoadingFromDb: true);
            if (selectedDevice != null)
            {
                // if we have one selected
                // then set it as the active device
                // as long as it is the selected device this should work
                // IMPORTANT - async functions, be aware to get the continue!
                await deviceService.SetActiveDeviceAsync(selectedDevice);

                // add the startupPage
                navigation.StartupPageKey = "MYMODES_PAGE";
                navigation.HomePageKey = null;
            }
            else
            {
                // we do not have a device
                // show the Main Page, otherwise navigation will stay blank
                navigation.StartupPageKey = null;
                navigation.HomePageKey = "HOME_PAGE";
            }
        }

        /// <summary>
        /// Recomputes visibility and enabled state of the device lines, then of the activity,
        /// account and general lines, using the selection without forcing a database load. Online,
        /// safety mode disables everything except MyModes and, in one case, heel height; offline,
        /// every device page except MyModes is disabled. It is async void, so callers do not wait
        /// for the login check at the end.
        /// </summary>
        private async void AppNavigationStateMachine(ICockpitDeviceService deviceService, bool appIsOnline)
        {
            var d = await deviceService.GetSelectedDevice(forceLoadingFromDb: false);

            var isSettingsSupported = deviceService.SettingsSupportedByDevice();
            // Example: with no device and a service reporting settings unsupported,
            // isSettingsSupported starts false and is overridden to true here, so SETTINGS shows
            // but, while offline, stays disabled.
            if (d == null)
            {
                isSettingsSupported = true;
            }

            var isFunctionsSupported = deviceService.FunctionsSupportedByDevice();
            if (d == null)
            {
                isFunctionsSupported = true;
            }

            var isStatusSupported = deviceService.StatesSupportedByDevice;
            if (d == null)
            {
                isStatusSupported = true;
            }

            // Therapy visibility gets no no-device override, unlike the settings, functions and
            // status flags above.
            var isTherapySupported = deviceService.TherapySupportedByDevice;

            if (appIsOnline)
            {
                // disable all pages which are not allowed to be selected via the UI
                var safetyModeActive = deviceService.CurrentModeIsSafetyMode();

                // myModes must be always enabled! 
                MasterPageSelectionLineIsVisible("MYMODES_PAGE", isVisible: true);
                MasterPageSelectionLineEnable("MYMODES_PAGE", isEnabled: true);

                MasterPageSelectionLineIsVisible("FUNCTIONS_PAGE", isVisible: isFunctionsSupported);
                // Visibility depends on the device, enablement on the currently selected mode
                // index plus the safety mode check.
                MasterPageSelectionLineEnable("FUNCTIONS_PAGE",
                   isEnabled: deviceService.FunctionsSupportedByMode(deviceService.CurrentlySelectedModeIndex) && !safetyModeActive);

                MasterPageSelectionLineIsVisible("HEEL_HEIGHT",
                         isVisible: deviceService.HeelHeightStateSupportedByDevice);
                // && binds tighter than ||, so this reads (supported and not safety) or mode is
                // ModeMaxAdapt. Example: in safety mode with heel height supported, the first part
                // is false, and the line is enabled only if the selected mode index equals
                // (int)ObPumpMode.ModeMaxAdapt; that comparison also enables it when the device
                // reports heel height unsupported, while the line stays hidden.
                MasterPageSelectionLineEnable("HEEL_HEIGHT",
                          isEnabled: deviceService.HeelHeightStateSupportedByDevice && !safetyModeActive
                                    || deviceService.CurrentlySelectedModeIndex == (int)ObPumpMode.ModeMaxAdapt);

                MasterPageSelectionLineIsVisible("SETTINGS", isVisible: isSettingsSupported);
                // Settings, status and therapy are shown per device support and blocked only by
                // safety mode, not by the selected mode.
                MasterPageSelectionLineEnable("SETTINGS", isEnabled: !safetyModeActive);

                MasterPageSelectionLineIsVisible("STATUS", isVisible: isStatusSupported);
                MasterPageSelectionLineEnable("STATUS", isEnabled: !safetyModeActive);

                MasterPageSelectionLineIsVisible("THERAPY_PAGE", isVisible: isTherapySupported);
                MasterPageSelectionLineEnable("THERAPY_PAGE", isEnabled: !safetyModeActive);

            }
            else
            {
                // disable all pages which are not allowed to be selected via the UI.
                MasterPageSelectionLineIsVisible("MYMODES_PAGE", isVisible: true);
                // Offline, MyModes is enabled only when a device is selected; the other device
                // pages below are disabled but keep the same visibility rules as online, so the
                // menu layout does not change with the online state.
                MasterPageSelectionLineEnable("MYMODES_PAGE", isEnabled: d != null);

                MasterPageSelectionLineIsVisible("FUNCTIONS_PAGE", isVisible: isFunctionsSupported);
                MasterPageSelectionLineEnable("FUNCTIONS_PAGE", isEnabled: false);

                MasterPageSelectionLineIsVisible("HEEL_HEIGHT",
                    isVisible: deviceService.HeelHeightStateSupportedByDevice);
                MasterPageSelectionLineEnable("HEEL_HEIGHT", isEnabled: false);

                MasterPageSelectionLineIsVisible("SETTINGS", isVisible: isSettingsSupported);
                MasterPageSelectionLineEnable("SETTINGS", isEnabled: false);

                MasterPageSelectionLineIsVisible("STATUS", isVisible: isStatusSupported);
                MasterPageSelectionLineEnable("STATUS", isEnabled: false);

                MasterPageSelectionLineIsVisible("THERAPY_PAGE", isVisible: isTherapySupported);
                MasterPageSelectionLineEnable("THERAPY_PAGE", isEnabled: false);
            }

            // Activity page only when logged in
            var settings = SimpleIoc.Default.GetInstance<ISettingsService>();

            // CpFeaturesActive sets visibility of the whole activity section, found by its section
            // key, and of the account management line; enabling those lines is decided separately
            // below.
            MasterPageSectionIsVisible("ActivitySectionKey", settings.CpFeaturesActive);
            MasterPageSelectionLineIsVisible("ACCOUNT_MANAGEMENT_PAGE", settings.CpFeaturesActive);
            
            // Stays false when the auth service resolves to null, so both activity lines are then
            // disabled.
            var isLoggedIn = false;
            var authService = SimpleIoc.Default.GetInstance<IAuthService>();
            if (authService != null)
            {
                isLoggedIn = await authService.CheckIsLoggedIn();
            }
            // These lines and the two below are set only after the login check returns, later than
            // the device lines above.
            MasterPageSelectionLineEnable("ACTIVITY_DATA", isLoggedIn);
            MasterPageSelectionLineEnable("HISTORICAL_ACTIVITY_DATA_PAGE", isLoggedIn);

            // General settings
            MasterPageSelectionLineEnable("MANAGE_COMPONENTS", true);
            // HELP_PAGE gets no visibility or enabled call in this method.
            MasterPageSelectionLineEnable("IMPRINT_INFO", true);
        }

        /// <summary>
        /// Builds the menu model. InitialPage fills the startup and home keys, then three sections
        /// are added in the fixed order device, activity, general; UpdateSectionTitles relies on
        /// that order by writing titles at index 0, 1 and 2, and each page key must appear in
        /// CreateNavigationEntries. The state machine then runs once as offline, the lifecycle
        /// start is signalled, and the navigation is handed to the base class.
        /// </summary>
        private async Task CreateMasterDetailAsync()
        {
            var navigation = new MasterDetailNavigation
            {
                HideMenuAfterItemSelection = true,
            };
            await InitialPage(navigation);

            // selection & menu section
            var sections = new List<NavigationSection>();
            // The list is assigned before it is filled; the sections added below reach the
            // navigation through the same list reference.
            navigation.NavigationSections = sections;

            string deviceSectionName = AppTranslate.Translate("nav_device");
            // The device section is titled with the selected device's custom name, falling back to
            // the translated nav_device text when no device is selected.
            var selectedDevice = await SimpleIoc.Default
                .GetInstance<ICockpitDeviceService>()
                .GetSelectedDevice(forceLoadingFromDb: false);
            if (selectedDevice != null)
            {
                deviceSectionName = selectedDevice.CustomName;
            }


            // Device section
            var deviceSection = new NavigationSection(deviceSectionName);
            deviceSection.AddPage("MYMODES_PAGE", AppTranslate.Translate("nav_modes"));
            deviceSection.AddPage("HEEL_HEIGHT", AppTranslate.Translate("nav_heelheight"));
            deviceSection.AddPage("FUNCTIONS_PAGE", AppTranslate.Translate("nav_functions"));
            deviceSection.AddPage("SETTINGS", AppTranslate.Translate("nav_settings"));
            deviceSection.AddPage("THERAPY_PAGE", AppTranslate.Translate("lbl_training"));
            deviceSection.AddPage("STATUS", AppTranslate.Translate("nav_status"));
            sections.Add(deviceSection);

            // Activity section
            var activitySection = new NavigationSection(AppTranslate.Translate("nav_activity_section"), "ActivitySectionKey");
            activitySection.AddPage("ACTIVITY_DATA", AppTranslate.Translate("nav_activity"));
            activitySection.AddPage("HISTORICAL_ACTIVITY_DATA_PAGE", AppTranslate.Translate("nav_historical_activity"));
            activitySection.AddPage("HELP_PAGE", AppTranslate.Translate("nav_help"));
            sections.Add(activitySection);

            // General section
            var generalSection = new NavigationSection(AppTranslate.Translate("nav_general"));
            generalSection.AddPage("MANAGE_COMPONENTS", AppTranslate.Translate("nav_manage"));
            generalSection.AddPage("ACCOUNT_MANAGEMENT_PAGE", AppTranslate.Translate("nav_account_management"));
            generalSection.AddPage("IMPRINT_INFO", AppTranslate.Translate("nav_about"));
            sections.Add(generalSection);

            // when the user enters the safety mode not allowed options will 
            // be disabled. This also enables re-enabling the options when
            // the user leaves the safety mode
            var deviceService = SimpleIoc.Default.GetInstance<ICockpitDeviceService>();
            // Passing appIsOnline as false disables every device page except MyModes, which is
            // enabled only with a selected device, until an online-state event reruns the machine
            // with true. The call is not awaited because the method is async void.
            AppNavigationStateMachine(deviceService, appIsOnline: false);

            // The direct cast requires the registered implementation to be
            // CockpitAppLifeCycleService; the ?. only covers a null result.
            var appLifeCycleService = (CockpitAppLifeCycleService)SimpleIoc.Default
                .GetInstance<ICockpitAppLifeCycleService>();
            appLifeCycleService?.AppEnterModeStart();

            var service = ServiceLocator.Current.GetInstance<IOBNavigationService>();
            // This is the navigation service chosen in InitializeIocContainer, which can be one
            // the platform registered.
            await InitializeMasterDetailNavigation(navigation, service);
        }

        protected override void OnStart()
        {
            // Metrics are initialised on each start; InitializeIocContainer reports migration
            // failures through the same UserMetrics.
            UserMetrics.Init();
        }
        protected override void OnSleep()
        {
            // Handle when your app sleeps
            var appLifeCycleService = (CockpitAppLifeCycleService)SimpleIoc.Default
                .GetInstance<ICockpitAppLifeCycleService>();
            // Sleeping is forwarded to the lifecycle service, which is registered to be created
            // immediately; the cast and ?. behave as at menu creation.
            appLifeCycleService?.AppEnterModeSleeping();
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
            var appLifeCycleService = (CockpitAppLifeCycleService)SimpleIoc.Default
                .GetInstance<ICockpitAppLifeCycleService>();
            // Resuming is forwarded the same way as sleeping.
            appLifeCycleService?.AppEnterModeResuming();
        }

        /// <summary>
        /// Registers services in dependency order and returns false only when the database
        /// migration fails; any other exception escapes to the async void StartUp. Registrations
        /// passing true create their instance at once. The database is configured, and persistence
        /// initialised, before the services that follow each of those steps are registered.
        /// </summary>
        async Task<bool> InitializeIocContainer()
        {
            // Platform registrations run first, so the IsRegistered check for IOBNavigationService
            // below can keep a platform-supplied navigation service.
            _initializePlatformIoc();

            SimpleIoc.Default.Register<ITranslationService, TranslationService>();

            // Register build information service
            SimpleIoc.Default.Register<IBuildInformationService, BuildInformationService>();

            // register UI dialog service
            SimpleIoc.Default.Register<IOBDialogService, OBDialogService>();

            // register outsourced infrastructure functionality
            SimpleIoc.Default.Register<IDeviceDatabaseService, DeviceDatabaseService>();
            SimpleIoc.Default.Register<IDatabaseService, OBDatabaseService>();

            //service locator for life cycle service
            SimpleIoc.Default.Register<ICockpitAppLifeCycleService, CockpitAppLifeCycleService>(true);

            // IMPORTANT: Must be directly here! Otherwise further initialization steps are executed without db access working!
            SimpleIoc.Default.Register<DatabaseConfiguration>();
            
            // Register for start up
            SimpleIoc.Default.Register<IRegistrationService, WebRegistrationService>();

            // Register security service
            SimpleIoc.Default.Register<IDatabaseSecurityService, CockpitDatabaseSecurityService>();
             
            SimpleIoc.Default.Register<ILocalize, MELTAZA.LANLEBEX.Cockpit.Localization.CockpitLocalizer>();

            // Resolving DatabaseConfiguration constructs it from services registered above, which
            // is why all of them must be registered before this point.
            var databaseInit = ServiceLocator.Current.GetInstance<DatabaseConfiguration>();
            try
            {
                await databaseInit.ConfigureDatabase();
            }
            catch (SqlMigrationException migrationException)
            {
                // Texts come from the app database through TranslateFromAppDb because
                // InitializeLocalization has not run yet. The alert is posted to the main thread
                // and the method returns false without waiting for it.
                var translationService = SimpleIoc.Default.GetInstance<ITranslationService>();
                Device.BeginInvokeOnMainThread(() =>
                {
                    MainPage.DisplayAlert(translationService.TranslateFromAppDb("lbl_error"),
                        translationService.TranslateFromAppDb("msg_internal_error"),
                        translationService.TranslateFromAppDb("bt_ok"));
                });
                UserMetrics.TrackException(migrationException);
                return false;
            }

            // Every registration from here on happens only after the database was configured
            // without a migration failure.
            SimpleIoc.Default.Register<ISettingsService, SettingsService>();

            // register bluetooth service
            SimpleIoc.Default.Register<ICockpitBluetoothService, CockpitBluetoothService>();
            SimpleIoc.Default.Register<ICockpitDeviceService, CockpitDeviceService>();
            SimpleIoc.Default.Register<ICockpitDevicePollingService, CockpitDevicePollingService>();
            SimpleIoc.Default.Register<IConsentHandlingService, ConsentHandlingService>();
            SimpleIoc.Default.Register<IActivityDataService, ActivityDataService>();

            SimpleIoc.Default.Register<IRestClientFactory, RestClientFactory>();

            ////Authentication
            SimpleIoc.Default.Register<IAuthenticationConfig, AuthenticationConfig>();
            SimpleIoc.Default.Register<IPersistenceService, PersistenceService>();
            ////Identity Module to sign-up & sign-in user
            SimpleIoc.Default.Register<IAuthService, AuthenticationService>();

            // Persistence is initialised right after its registration and before the services
            // further down are registered.
            var persistenceService = ServiceLocator.Current.GetInstance<IPersistenceService>();
            await persistenceService.InitializeAsync();

            SimpleIoc.Default.Register<IDeviceDataHelperService, DeviceDataHelperService>();

            // Features manager
            SimpleIoc.Default.Register<IFeaturesManager, FeaturesManager>();

            SimpleIoc.Default.Register<IDeviceDataServiceConfig, DeviceDataServiceConfig>();
            SimpleIoc.Default.Register<IDeviceDataService, DeviceDataService>();

            // Created immediately, so it hears the start and downloads the list then.
            SimpleIoc.Default.Register<IDeviceCompatibilityService, DeviceCompatibilityService>(true);

            SimpleIoc.Default.Register<IConnectionManager, ConnectionManager>(true);

            // Environment Service
            SimpleIoc.Default.Register<IEnvironmentConfig, EnvironmentConfig>();
            SimpleIoc.Default.Register<IEnvironmentService, EnvironmentService>();

            // ApiClients
            SimpleIoc.Default.Register<DaldeMex.Core.Interfaces.ITokenProvider, CockpitTokenProvider>();
            // The consent client comes from a factory that runs when the client is first resolved:
            // it reads the base URL from ApiUrls, builds an HttpClient on that address and takes
            // the token provider registered just above. The URL must be absolute, since new Uri
            // throws UriFormatException otherwise.
            SimpleIoc.Default.Register<IConsentApiClient>(() =>
            {
                string consentServiceBaseUrl = ApiUrls.ConsentServiceBaseUrl;
                var httpClient = new HttpClient
                {
                    BaseAddress = new Uri(consentServiceBaseUrl)
                };
                var apiKeyProvider = new CockpitApiKeyProvider();
                var tokenProvider = ServiceLocator.Current.GetInstance<DaldeMex.Core.Interfaces.ITokenProvider>();
                IConsentApiClient consentApiClient =
                    new ConsentApiClient(httpClient, apiKeyProvider, tokenProvider);
                return consentApiClient;
            });

            SimpleIoc.Default.Register<IApiClientConfigurationService, ApiClientConfigurationService>();

            // The navigation service is built with the page map every time, but registered only
            // when the platform did not already register one; SingleInstanceNavigation is set only
            // in that case, so a platform instance keeps its own setting.
            var ns = new OBNavigationService(CreateNavigationEntries());
            if (!SimpleIoc.Default.IsRegistered<IOBNavigationService>())
            {
                // we want to have a single instance
                ns.SingleInstanceNavigation = true;
                SimpleIoc.Default.Register<IOBNavigationService>(() => ns);
            }
            // Background and web sync services are created immediately as the last registrations,
            // so every service registered above is already in the container when they are
            // constructed.
            SimpleIoc.Default.Register<IBackgroundService, BackgroundService>(true);

            SimpleIoc.Default.Register<IWebSyncService, WebSyncService>(true);


            // Only reached when configuring the database did not throw a SqlMigrationException.
            return true;
        }

        //Create all know PageType for NavigationEntries (e.g. UI pages)
        private static Dictionary<string, Type> CreateNavigationEntries()
        {
            // Maps each navigation key to its page type; keys passed to AddPage, InitialPage and
            // the state machine must be present here. BluetoothDeactivate, MuteState and SleepMode
            // are written with full names because their namespaces are not imported.
            return new Dictionary<string, Type>()
            {
                {"DEVICE_BINDING_PAGE", typeof(DeviceBindingWizardPage) },
                {"HOME_PAGE", typeof(HomePage) },
                {"MYMODES_PAGE", typeof(MyModes) },
                {"HEEL_HEIGHT", typeof(HeelHeight)},
                {"FUNCTIONS_PAGE", typeof(Functions) },
                {"SETTINGS", typeof(Settings) },
                {"THERAPY_PAGE", typeof(Therapy) },
                {"STATUS", typeof(Status) },
                {"BLUETOOTH_DEACTIVATE_PAGE", typeof(MELTAZA.LANLEBEX.Cockpit.Views.Functions.BluetoothDeactivate.BluetoothDeactivate) },
                {"MUTE_PAGE", typeof(MELTAZA.LANLEBEX.Cockpit.Views.Functions.MuteState.MuteState) },
                {"DEEP_SLEEP_PAGE", typeof(MELTAZA.LANLEBEX.Cockpit.Views.Functions.SleepMode.SleepMode) },
                {"MANAGE_COMPONENTS", typeof(ManageComponents) },
                {"IMPRINT_INFO", typeof(ImprintInfo) },
                {"ACTIVITY_DATA", typeof(ActivityDataPage) },
                {"LOGIN_PAGE", typeof(LoginPage) },
                {"SIGN_UP_PAGE", typeof(SignUpPage)},
                {"ACCOUNT_MANAGEMENT_PAGE", typeof(AccountManagementPage)},
                {"HISTORICAL_ACTIVITY_DATA_PAGE", typeof(HistoricalActivityDataPage)},
                {"DATA_SHARING_AGREEMENT_PAGE", typeof(OrganisationConsentPage)},
                {"FORGOT_PASSWORD_PAGE", typeof(ForgotPasswordPage)},
                {"CHANGE_PASSWORD_PAGE", typeof(ChangePasswordPage)},
                {"DELETE_ACCOUNT_PAGE", typeof(DeleteAccountPage)},
                {"GENERIC_CONSENT_PAGE", typeof(GenericConsentPage)},
                {"HELP_PAGE", typeof(HelpPage)},
                {"ACCOUNT_SETTINGS_PAGE", typeof(AccountSettingsPage)}
            };
        }

        /// <summary>
        /// Refreshes section headers by position, so it assumes the device, activity and general
        /// order built in CreateMasterDetailAsync; with no labels or fewer than three it does
        /// nothing. Example: a selected device with a CustomName titles section 0 with that name,
        /// while no device or an empty name falls back to the translated nav_device text.
        /// </summary>
        private async Task UpdateSectionTitles()
        {
            var masterDetailSectionTitles = SectionLabels;
            if (masterDetailSectionTitles != null && masterDetailSectionTitles.Count >= 3)
            {
                var deviceSectionName = AppTranslate.Translate("nav_device");

                var deviceService = SimpleIoc.Default.GetInstance<ICockpitDeviceService>();
                var selectedDevice = await deviceService.GetSelectedDevice(forceLoadingFromDb: false);
                if (selectedDevice != null && !string.IsNullOrEmpty(selectedDevice.CustomName))
                {
                    deviceSectionName = selectedDevice.CustomName;
                }

                masterDetailSectionTitles[0].Text = deviceSectionName;
                masterDetailSectionTitles[1].Text = AppTranslate.Translate("nav_activity_section");
                masterDetailSectionTitles[2].Text = AppTranslate.Translate("nav_general");
            }
        }
    }
}
