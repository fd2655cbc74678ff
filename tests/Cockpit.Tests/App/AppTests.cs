/*
 * Runs the app as the launcher starts it, on the main looper shared by its collection. It drives
 * the app through text commands to the phone and reads back screen text, page keys and services
 * resolved from SimpleIoc. xUnit builds a new instance for each test, so every test gets its own
 * LaunchedApp, disposed afterwards, while the main looper fixture is shared.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cockpit.Launcher;
using Cockpit.Tests.EndToEnd;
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
using Xunit;

namespace Cockpit.Tests.App
{
    /// <summary>
    /// The app as the launcher starts it (<see cref="LaunchedApp"/>), on its first start.
    /// </summary>
    [Collection(MainLooperCollection.Name)]
    public sealed class AppTests : IDisposable
    {
        private readonly MainLooperFixture main;
        private readonly LaunchedApp launched;

        public AppTests(MainLooperFixture main)
        {
            this.main = main;
            launched = new LaunchedApp(main);
        }

        /// <summary>
        /// SimpleIoc.Default is the process-wide container that the app registers its services in.
        /// </summary>
        private static T Get<T>() => SimpleIoc.Default.GetInstance<T>();

        private Phone phone => launched.Phone;

        private MainActivity activity => launched.Activity;

        private async Task<MELTAZA.LANLEBEX.Cockpit.App> StartAsync()
        {
            // Leaves the first-start questions unanswered, so the language dialog is still open
            // when the test looks.
            await launched.StartAsync(firstStartAnswered: false);
            return launched.App;
        }

        private static string PageKey => LaunchedApp.PageKey;

        [Fact]
        public async Task WithoutAStoredDeviceTheAppStartsOnTheHomePageWithItsServicesDatabaseLanguagesAndMenu()
        {
            var app = await StartAsync();

            Assert.IsType<SystemServiceDroid>(Get<ISystemService>());
            Assert.IsType<BluetoothAdapterService_Droid>(Get<IBluetoothAdapterService>());
            Assert.True(File.Exists(Path.Combine(launched.Folder, "files", DatabaseConfiguration.DATABASE_NAME + ".db3")));
            Assert.Equal(12, Get<ILocalize>().LanguageListGet().Count);
            // Read through main.Run, so that the labels are touched on the main thread.
            Assert.Equal(new[] { "My component", "Activity", "General" }, await main.Run(() => Task.FromResult(app.SectionLabels.Select(label => label.Text).ToArray())));
            Assert.Equal("HOME_PAGE", PageKey);
            // The first start asks for the app's language.
            Assert.Contains("Dialog:\n[1] Label: App language\n[2] Item: English", phone.Execute(""));
        }

        [Fact]
        public async Task WithTheBoundDeviceStoredTheAppStartsOnMyModesOnline()
        {
            // Without the argument, the first start is answered. The device is then bound through
            // the wizard and the app restarted, so it starts with a stored device.
            await launched.StartAsync();
            await launched.BindThroughWizardAsync();
            await launched.RestartAsync();
            Assert.Equal("MYMODES_PAGE", PageKey);
            // Waits, because the device service goes online some time after the page is shown.
            await LaunchedApp.Until(() => Get<ICockpitDeviceService>().AppIsOnline);
        }

        [Fact]
        public async Task AMenuLineOpensItsPageWithItsViewModelAndTexts()
        {
            await launched.StartAsync();

            // Opens the menu first, so that the "About" line can be tapped by its text.
            phone.Execute("menu");
            var screen = phone.Execute("tap About");

            Assert.Equal("IMPRINT_INFO", PageKey);
            Assert.StartsWith("Title: About\n[1] Label: About\n[2] Label: App language\n[3] Label: English\n[4] Label: Country\n[5] Label: Germany\n", screen);
            // Read on the main thread, like the section labels above.
            Assert.IsType<ImprintInfoViewModel>(await main.Run(() => Task.FromResult(Screen.CurrentPage(activity.Application).BindingContext)));
        }

        [Fact]
        public async Task ChoosingALanguageRetitlesTheMenuLinesAndThePage()
        {
            await StartAsync();
            // Waits until the language list shows, then taps by number. A number refers to the
            // "[n]" index in the screen text.
            phone.Execute("wait Item: Deutsch");
            phone.Execute("tap 3");
            Assert.StartsWith("Title: Willkommen\n", phone.Execute("tap 14"));

            var screen = phone.Execute("menu");
            // After the language change, the menu sections and lines come back in German.
            Assert.Contains("[2] Section: Meine Komponente\n[3] Line: Meine Modi (disabled)", screen);
            Assert.Contains("Line: Komponenten verwalten\n", screen);
        }

        /// <summary>
        /// Disposes this test's LaunchedApp. The shared main looper is left running.
        /// </summary>
        public void Dispose() => launched.Dispose();
    }
}
