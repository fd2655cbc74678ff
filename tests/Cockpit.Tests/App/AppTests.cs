using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Cockpit.Launcher;
using Cockpit.Tests.Api;
using Cockpit.Tests.Core;
using Cockpit.Tests.UI;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.Bluetooth;
using MELTAZA.LANLEBEX.Bluetooth.Droid;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Droid;
using MELTAZA.LANLEBEX.Cockpit.Droid.Services;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.StandardControls.Localization;
using MELTAZA.LANLEBEX.Vienna.Core.Services;
using SQLite;
using Xunit;

namespace Cockpit.Tests.App
{
    /// <summary>
    /// The app as the launcher starts it: MainActivity created on the Android stand-in, on a phone
    /// whose app folders are new for each test (the Droid database lives in the Personal folder,
    /// $HOME/Documents here).
    /// </summary>
    [Collection(MainLooperCollection.Name)]
    public sealed class AppTests : IDisposable
    {
        private readonly MainLooperFixture main;
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        private readonly string home = Environment.GetEnvironmentVariable("HOME");
        private readonly string appData = Environment.GetEnvironmentVariable("COCKPIT_APP_DATA");
        private MainActivity activity;
        private Phone phone;

        public AppTests(MainLooperFixture main)
        {
            this.main = main;
            _ = ApiFixture.Backend;
            Directory.CreateDirectory(Path.Combine(folder, "Documents"));
            Environment.SetEnvironmentVariable("HOME", folder);
            Environment.SetEnvironmentVariable("COCKPIT_APP_DATA", folder);
        }

        private static T Get<T>() => SimpleIoc.Default.GetInstance<T>();

        /// <summary>
        /// Creates the activity as Android does and waits until the app shows its first page.
        /// </summary>
        private async Task<MELTAZA.LANLEBEX.Cockpit.App> StartAsync()
        {
            SimpleIoc.Default.Reset();
            activity = new MainActivity();
            phone = new Phone(Looper.MainLooper, activity);
            activity.PerformCreate(null);
            for (var deadline = DateTime.Now.AddSeconds(20); DateTime.Now < deadline; await Task.Delay(50))
            {
                var started = await main.Run(() => Task.FromResult(activity.Application is MELTAZA.LANLEBEX.Cockpit.App app
                    && app.NavigationService?.CurrentPageKey != null && Screen.CurrentPage(app) is MELTAZA.LANLEBEX.Cockpit.Common.CockpitBasicPage ? app : null));
                if (started != null)
                    return started;
            }
            throw new TimeoutException("The app did not show a page.");
        }

        private static string PageKey => Get<IOBNavigationService>().CurrentPageKey;

        [Fact]
        public async Task WithoutAStoredDeviceTheAppStartsOnTheHomePageWithItsServicesDatabaseLanguagesAndMenu()
        {
            var app = await StartAsync();

            Assert.IsType<SystemServiceDroid>(Get<ISystemService>());
            Assert.IsType<BluetoothAdapterService_Droid>(Get<IBluetoothAdapterService>());
            Assert.True(File.Exists(Path.Combine(folder, "Documents", DatabaseConfiguration.DATABASE_NAME + ".db3")));
            Assert.Equal(12, Get<ILocalize>().LanguageListGet().Count);
            Assert.Equal(new[] { "My component", "Activity", "General" }, await main.Run(() => Task.FromResult(app.SectionLabels.Select(label => label.Text).ToArray())));
            Assert.Equal("HOME_PAGE", PageKey);
            // The first start asks for the app's language.
            Assert.Contains("Dialog:\n[1] Label: App language\n[2] Item: English", phone.Execute(""));
        }

        [Fact]
        public async Task WithTheBoundDeviceStoredTheAppStartsOnMyModes()
        {
            await StartAsync();
            // Bound as the binding wizard does, then the app is closed and started again.
            using (var prosthesis = new CorePhone(main))
            {
                await prosthesis.BindAsync();
                activity.PerformPause();
                await StartAsync();
                Assert.Equal("MYMODES_PAGE", PageKey);
            }
        }

        [Fact]
        public async Task AMenuLineOpensItsPageWithItsViewModelAndTexts()
        {
            await StartAsync();
            var settings = Get<ISettingsService>();
            settings.SelectedLanguage = "en";
            settings.SelectedCountryCode = "DE";
            settings.AppUsageConsentAccepted = true;
            await settings.SaveChangesAsync();

            phone.Execute("menu");
            var screen = phone.Execute("tap 9");

            Assert.Equal("IMPRINT_INFO", PageKey);
            Assert.StartsWith("Title: About\n[1] Label: About\n[2] Label: App language\n[3] Label: English\n[4] Label: Country\n[5] Label: Germany\n", screen);
            Assert.IsType<ImprintInfoViewModel>(await main.Run(() => Task.FromResult(Screen.CurrentPage(activity.Application).BindingContext)));
        }

        [Fact]
        public async Task ChoosingALanguageRetitlesTheMenuLines()
        {
            await StartAsync();
            phone.Execute("wait Item: Deutsch");
            phone.Execute("tap 3");
            phone.Execute("tap 14");

            var screen = phone.Execute("menu");
            Assert.Contains("[2] Section: Meine Komponente\n[3] Line: Meine Modi (disabled)", screen);
            Assert.Contains("Line: Komponenten verwalten\n", screen);
        }

        public void Dispose()
        {
            activity?.PerformPause();
            main.Run(() => { }).Wait();
            SQLiteAsyncConnection.ResetPool();
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("COCKPIT_APP_DATA", appData);
            Directory.Delete(folder, true);
        }
    }
}
