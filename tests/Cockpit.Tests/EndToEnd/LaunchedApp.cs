using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Bluetooth;
using Android.OS;
using Cockpit.Launcher;
using Cockpit.Tests.Api;
using Cockpit.Tests.Core;
using Cockpit.Tests.UI;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel.DeviceBindingWizard;
using MELTAZA.LANLEBEX.Cockpit.Droid;
using MELTAZA.LANLEBEX.Core.Services;
using Prosthesis;
using Xamarin.Forms;
using Xunit;

namespace Cockpit.Tests.EndToEnd
{
    /// <summary>
    /// The app as the launcher starts it: MainActivity created on the Android stand-in, with the
    /// backend on its loopback port and the simulated prosthesis in range, on a phone whose app
    /// data folder is new for each test; <see cref="Phone"/> types the user's lines. Tests that
    /// use it run in the main looper's collection.
    /// </summary>
    internal sealed class LaunchedApp : IDisposable
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);

        public readonly ProsthesisDevice Prosthesis = new ProsthesisDevice();
        public readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        private readonly MainLooperFixture main;
        private readonly string appData = Environment.GetEnvironmentVariable("COCKPIT_APP_DATA");
        private readonly string documents = Environment.GetEnvironmentVariable("XDG_DOCUMENTS_DIR");

        public LaunchedApp(MainLooperFixture main)
        {
            this.main = main;
            _ = ApiFixture.Backend;
            BluetoothAdapter.DefaultAdapter.AddRemoteDevice(Prosthesis.Settings.BluetoothName, Prosthesis.Settings.Address, Prosthesis.Serve);
            Environment.SetEnvironmentVariable("COCKPIT_APP_DATA", Folder);
        }

        public MainActivity Activity { get; private set; }

        public Phone Phone { get; private set; }

        public MELTAZA.LANLEBEX.Cockpit.App App => (MELTAZA.LANLEBEX.Cockpit.App)Activity.Application;

        public static T Get<T>() => SimpleIoc.Default.GetInstance<T>();

        public static string PageKey => Get<IOBNavigationService>().CurrentPageKey;

        public Task<T> Run<T>(Func<Task<T>> work) => main.Run(work);

        public Task<T> Run<T>(Func<T> work) => main.Run(() => Task.FromResult(work()));

        public Task Run(Action work) => main.Run(work);

        /// <summary>
        /// Creates the activity as Android does and waits until the app shows its first page; the
        /// device is polled every 100 ms. With the first start answered, the app has English,
        /// Germany and the app usage consent, and shows its first page again without the prompts.
        /// </summary>
        public async Task StartAsync(bool firstStartAnswered = true)
        {
            await LaunchAsync();
            await Until(() => Run(() => Activity.Application is MELTAZA.LANLEBEX.Cockpit.App app && app.NavigationService?.CurrentPageKey != null
                && Screen.CurrentPage(app) is CockpitBasicPage).Result);
            ((MELTAZA.LANLEBEX.Vienna.Core.Services.DevicePollingService)Get<ICockpitDevicePollingService>()).PollingInterval = 100;
            if (firstStartAnswered)
            {
                await Run(async () =>
                {
                    var settings = Get<ISettingsService>();
                    settings.SelectedLanguage = "en";
                    settings.SelectedCountryCode = "DE";
                    settings.AppUsageConsentAccepted = true;
                    await settings.SaveChangesAsync();
                    // As the country prompt does once the country is chosen.
                    await Get<IBackgroundService>().CheckActivityMonitoringAvailability();
                    await Get<IOBNavigationService>().NavigateTo(PageKey);
                    return 0;
                });
            }
        }

        /// <summary>
        /// Creates the activity as Android does, with the phone that the user holds.
        /// </summary>
        public async Task LaunchAsync()
        {
            // On the main thread, after what the last activity left there.
            await Run(() => SimpleIoc.Default.Reset());
            Activity = new MainActivity();
            Phone = new Phone(Looper.MainLooper, Activity);
            Activity.PerformCreate(null);
        }

        /// <summary>
        /// The app goes to the background and is closed, then started again.
        /// </summary>
        public async Task RestartAsync()
        {
            Activity.PerformPause();
            await Until(() => Get<ICockpitBluetoothService>().ConnectionState == BluetoothState.Disconnected);
            await StartAsync(firstStartAnswered: false);
        }

        /// <summary>
        /// The page on top, once it is of the given type.
        /// </summary>
        public async Task<T> PageAsync<T>() where T : Page
        {
            T page = null;
            await Until(() => (page = Run(() => Screen.CurrentPage(App) as T).Result) != null);
            return page;
        }

        /// <summary>
        /// The view model of the page on top, once it is of the given type.
        /// </summary>
        public async Task<T> ViewModelAsync<T>() where T : class
        {
            T viewModel = null;
            await Until(() => (viewModel = Run(() => Screen.CurrentPage(App).BindingContext as T).Result) != null);
            return viewModel;
        }

        /// <summary>
        /// Opens the menu and taps its line; returns the screen then.
        /// </summary>
        public string OpenMenuLine(string title)
        {
            Phone.Execute("menu");
            return Phone.Execute("tap " + title);
        }

        /// <summary>
        /// Binds the prosthesis through the wizard, from the home page's "Add component" to its
        /// finish, with the PIN; the app shows My modes then.
        /// </summary>
        public async Task<OBDevice> BindThroughWizardAsync()
        {
            await Run(() => Get<IOBNavigationService>().NavigateTo("DEVICE_BINDING_PAGE"));
            var wizard = await ViewModelAsync<DbwViewModel>();
            await Run(() => wizard.NextCommand.Execute("DeviceList"));
            await Until(() => wizard.ListViewItems.OfType<OBDevice>().Any());
            await Run(() => wizard.SelectedDevice = wizard.ListViewItems.OfType<OBDevice>().First());
            await Until(() => wizard.ActivePage == DbwPage.SerialNumber);
            await Run(() => wizard.ConsentLayoutViewModel.IsConsentAccepted = true);
            await Run(() => wizard.RegisterCommand.Execute(null));
            await Until(() => wizard.ActivePage == DbwPage.SimplePinCode);
            await Run(() => wizard.PinCode = Prosthesis.Settings.Pin);
            await Run(() => wizard.ConnectCommand.Execute(null));
            await Until(() => wizard.ActivePage == DbwPage.Finished);
            await Run(() => wizard.WizardCompleteCommand.Execute(null));
            await Until(() => PageKey == "MYMODES_PAGE" && Get<ICockpitDeviceService>().AppIsOnline);
            return wizard.SelectedDevice;
        }

        /// <summary>
        /// Waits until the condition holds, as the app's state changes on its own threads.
        /// </summary>
        public static async Task Until(Func<bool> condition)
        {
            var deadline = DateTime.Now + Timeout;
            while (!condition())
            {
                Assert.True(DateTime.Now < deadline, "timed out");
                await Task.Delay(20);
            }
        }

        public void Dispose()
        {
            if (Activity != null)
            {
                Activity.PerformPause();
                main.Run(() => { }).Wait();
                Until(() => !SimpleIoc.Default.IsRegistered<ICockpitBluetoothService>() || Get<ICockpitBluetoothService>().ConnectionState == BluetoothState.Disconnected).Wait();
            }
            Environment.SetEnvironmentVariable("COCKPIT_APP_DATA", appData);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", documents);
            CorePhone.DeleteFolder(Folder);
        }
    }
}
