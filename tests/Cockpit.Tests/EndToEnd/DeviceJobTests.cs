/*
 * Runs the device tasks end to end on a launched app, checking each result both in the phone's
 * screen text and in the simulated prosthesis' state. Each test gets a fresh LaunchedApp, and most
 * start it and bind the prosthesis through the wizard before typing lines through Execute. Execute
 * fails the test as soon as the phone answers with a line that starts with "! ". The app changes
 * state on its own threads, so checks poll through LaunchedApp.Until or ShownAsync rather than
 * asserting once, and fail after the 15 s timeout. The tests share the main looper collection, so
 * xUnit never runs them in parallel with other tests in it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Cockpit.Tests.UI;
using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel.DeviceBindingWizard;
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail;
using Xunit;

namespace Cockpit.Tests.EndToEnd
{
    /// <summary>
    /// The device jobs from the launcher's start, as a user does them: typed lines on the phone,
    /// the pages' view models, and the prosthesis at the other end.
    /// </summary>
    [Collection(MainLooperCollection.Name)]
    public sealed class DeviceJobTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so each test has its own app,
        /// its own prosthesis and its own data folder.
        /// </summary>
        private readonly LaunchedApp app;

        public DeviceJobTests(MainLooperFixture main)
        {
            // This only registers the prosthesis as a remote Bluetooth device and points
            // COCKPIT_APP_DATA at a new folder; the activity is created later, by StartAsync or
            // LaunchAsync.
            app = new LaunchedApp(main);
        }

        /// <summary>
        /// Pauses the activity, waits for the Bluetooth link to drop, restores the environment
        /// variables and deletes the test's folder.
        /// </summary>
        public void Dispose() => app.Dispose();

        /// <summary>
        /// Sends one typed line and returns the screen that follows it.
        /// </summary>
        private string Execute(string line)
        {
            string screen = app.Phone.Execute(line);
            // The phone reports a refused command as a line starting with "! ", as in "! [5] is
            // disabled.", so the message carries both the line typed and that answer.
            Assert.False(screen.StartsWith("! "), line + ": " + screen);
            return screen;
        }

        /// <summary>
        /// The screen, once it shows the text.
        /// </summary>
        private async Task<string> ShownAsync(string text)
        {
            // The closure keeps the last screen read, so the caller gets the screen that matched
            // rather than a fresh one.
            string screen = null;
            // An empty line changes nothing and only reads the screen again.
            await LaunchedApp.Until(() => (screen = app.Phone.Execute("")).Contains(text));
            return screen;
        }

        /// <summary>
        /// Drops the "[n] " element numbers so that checks spanning several elements survive
        /// renumbering; "[3] Label: Steps\n[4] Button: Reset" becomes "Label: Steps\nButton:
        /// Reset".
        /// </summary>
        private static string Unnumbered(string screen) => Regex.Replace(screen, @"\[\d+\] ", "");

        /// <summary>
        /// StartAsync with its default answers English, Germany and consent; the wizard then binds
        /// the prosthesis and leaves the app online on My modes.
        /// </summary>
        private async Task StartBoundAsync()
        {
            await app.StartAsync();
            await app.BindThroughWizardAsync();
        }

        [Fact]
        public async Task TheReadmeScriptAnswersTheFirstStartBindsTheProsthesisThroughTheWizardAndSwitchesItsMode()
        {
            // With the first start left unanswered, the script's own lines answer the language,
            // country and consent prompts.
            await app.StartAsync(firstStartAnswered: false);
            // The launcher shows the screen first.
            Execute("");
            // Holds the screen right after the mode tap; LastScreen is checked separately further
            // down, on the status page.
            string modes = null;
            // The script is read from the EndToEnd folder next to the test binaries, and every
            // line must pass Execute's check.
            foreach (var line in File.ReadLines(Path.Combine(AppContext.BaseDirectory, "EndToEnd", "first-device.txt")))
            {
                string screen = Execute(line);
                if (line == "tap 3. Skiing")
                    modes = screen;
            }

            var settings = LaunchedApp.Get<ISettingsService>();
            Assert.Equal(("en", "DE", true), (settings.SelectedLanguage, settings.SelectedCountryCode, settings.AppUsageConsentAccepted));
            // The selection is loaded from the database rather than from memory, and the call runs
            // on the main looper.
            var device = await app.Run(() => LaunchedApp.Get<ICockpitDeviceService>().GetSelectedDevice(forceLoadingFromDb: true));
            Assert.Equal((app.Prosthesis.Settings.Address, true), (device.Address, device.IsSelected));
            Assert.Equal(1, LaunchedApp.Get<DbwViewModel>().LoadingProgress);
            // Mode indexes start at 0, so tapping "3. Skiing" gives ActiveMode 2, matching the
            // ic_mode_2.png icon on that line.
            Assert.Equal(2, app.Prosthesis.ActiveMode);
            // Laid out upright, My modes shows each mode once, the check mark on the one switched to.
            Assert.Single(Regex.Matches(modes, "Skiing \\|"));
            Assert.Contains("Tap: 1. Standard | ic_mode_0.png\n", modes);
            Assert.Contains("Tap: 3. Skiing | ic_mode_2.png | ic_cell_detail_checkmark_normal.png\n", modes);
            // The status page shows the states of the mode switched to.
            Assert.StartsWith("Title: Status", app.Phone.LastScreen);
            Assert.DoesNotContain("Steps", app.Phone.LastScreen);
        }

        [Fact]
        public async Task DataOfAnEarlierVersionThatCannotBeCarriedOverStopsTheStartWithAnAlert()
        {
            // Puts a cockpit.db whose content is not a database under the app's files/databases
            // folder before the app is created.
            var legacy = Directory.CreateDirectory(Path.Combine(app.Folder, "files", "databases")).FullName;
            File.WriteAllText(Path.Combine(legacy, "cockpit.db"), "not a database");
            // LaunchAsync only creates the activity and does not wait for a first page, so the
            // test can wait for the alert instead.
            await app.LaunchAsync();

            // EndsWith also checks that the alert covers the end of the screen, with OK as its
            // last element.
            Assert.EndsWith("Alert:\n[1] Label: Error\n[2] Label: An internal error occurred. Please try again.\n[3] Button: OK", await ShownAsync("Alert:"));
            Assert.DoesNotContain("Alert:", Execute("tap OK"));
        }

        [Fact]
        public async Task TheMenuFollowsTheDevicesModeAndItsSafetyMode()
        {
            await StartBoundAsync();
            var myModes = await app.ViewModelAsync<MyModesViewModel>();
            // The mode list fills in asynchronously after binding, so the test waits for it before
            // comparing.
            await LaunchedApp.Until(() => myModes.MyModes.Any());
            Assert.Equal(new[] { "1. Standard", "2. Cycling", "3. Skiing" }, myModes.MyModes.Select(mode => mode.TitleWithIndex));

            // The device goes into its safety mode on its own; the next poll tells the app.
            app.Prosthesis.ActiveMode = 9;
            // ActiveMode 9 matches none of the three modes, whose indexes are 0 to 2, so once the
            // poll has seen it no line stays selected.
            await LaunchedApp.Until(() => myModes.MyModes.All(mode => !mode.Selected));
            // While the device is outside its modes, the menu lines that act on the device are
            // shown disabled.
            Assert.Contains("Line: Heel height (disabled)\n[5] Line: Functions (disabled)\n[6] Line: Settings (disabled)\n[7] Line: Status (disabled)\n", Execute("menu"));

            Execute("menu");
            Execute("tap 2. Cycling");
            // "2. Cycling" has index 1, so the tap is only done once the prosthesis reports mode
            // 1.
            await LaunchedApp.Until(() => app.Prosthesis.ActiveMode == 1);
            // Back in a mode, the same lines are enabled again.
            Assert.Contains("Line: Heel height\n[5] Line: Functions\n[6] Line: Settings\n[7] Line: Status\n", Execute("menu"));
        }

        [Fact]
        public async Task TheHeelHeightIsSetOnTheDevice()
        {
            await StartBoundAsync();
            app.OpenMenuLine("Heel height");
            Execute("tap Set heel height");
            // The check passes only once the device itself has received the heel height.
            await LaunchedApp.Until(() => app.Prosthesis.HeelHeight);
        }

        [Fact]
        public async Task TheFunctionsMuteTheDeviceSwitchItsBluetoothOffAndSendItToDeepSleepFromWhichItWakes()
        {
            await StartBoundAsync();
            app.OpenMenuLine("Functions");
            Execute("tap Mute");
            Execute("tap Mute on");
            // Each function is checked on the prosthesis rather than on the screen.
            await LaunchedApp.Until(() => app.Prosthesis.Muted);

            Execute("back");
            Execute("tap Bluetooth");
            Execute("tap Deactivate Bluetooth");
            await LaunchedApp.Until(() => !app.Prosthesis.BluetoothEnabled);

            Execute("back");
            Execute("tap Deep sleep");
            Execute("tap Start deep sleep");
            // In deep sleep the device is both sleeping and offline to the app.
            await LaunchedApp.Until(() => app.Prosthesis.Sleeping && !LaunchedApp.Get<ICockpitDeviceService>().AppIsOnline);
            Execute("wait End deep sleep");
            Execute("tap End deep sleep");
            // Ending deep sleep must bring the app back online.
            await LaunchedApp.Until(() => LaunchedApp.Get<ICockpitDeviceService>().AppIsOnline);
        }

        [Fact]
        public async Task ASettingsSliderIsRaisedOnTheDeviceThenReset()
        {
            await StartBoundAsync();
            // Sliders[0] is the flexion resistance slider; the screen shows 50 plus its Adj, and
            // Default stays disabled while Adj is 0.
            var deviceSlider = app.Prosthesis.Configuration.Sliders[0];
            Assert.Contains("Slider: Flexion resistance 50 (40..60)\n[6] Button: Default (disabled)", app.OpenMenuLine("Settings"));
            // The buttons' commands outlive a garbage collection.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            // One step up moves Adj from 0 to 2, so the screen shows 50 + 2 = 52 and Default
            // becomes enabled.
            Execute("tap FR_sliderBtnAsc");
            await LaunchedApp.Until(() => deviceSlider.Adj == 2);
            await ShownAsync("Slider: Flexion resistance 52 (40..60)\n[6] Button: Default\n");
            Execute("tap Default");
            // Default resets Adj to 0, which shows as 50 again.
            await LaunchedApp.Until(() => deviceSlider.Adj == 0);
            await ShownAsync("Slider: Flexion resistance 50 (40..60)\n");
        }

        [Fact]
        public async Task TherapySlidersAreSwitchedOnThenAllOff()
        {
            // As PROSTHESIS_TRAINING_MODE=1 does.
            app.Prosthesis.Configuration.AddTrainingSliders(0);
            // The checks below tie this slider's Adj to the Stance flexion training switch: 20
            // when on, 0 when off.
            var training = app.Prosthesis.Configuration.Sliders[3];
            await StartBoundAsync();
            Assert.Contains("Switch: Stance flexion training off\n[6] Switch: Swing extension training off", app.OpenMenuLine("Training"));

            Execute("tap Stance flexion training");
            await LaunchedApp.Until(() => training.Adj == 20);
            // With one switch on, Deactivate all is enabled and is the last element on the page.
            Assert.EndsWith("[7] Button: Deactivate all", await ShownAsync("Switch: Stance flexion training on\n[6] Switch: Swing extension training off\n"));
            Execute("tap Deactivate all");
            await LaunchedApp.Until(() => training.Adj == 0);
            // After all are off, Deactivate all is disabled again.
            await ShownAsync("Switch: Stance flexion training off\n[6] Switch: Swing extension training off\n[7] Button: Deactivate all (disabled)");
        }

        [Fact]
        public async Task TheStatusShowsTheModesStatesAndResetsTheSteps()
        {
            await StartBoundAsync();
            // The status page shows the prosthesis' step count, 1520, under Steps and next to
            // Reset.
            Assert.Contains("Label: Steps\nButton: Reset\nLabel: 1520\nLabel: Error", Unnumbered(app.OpenMenuLine("Status")));

            Execute("tap Reset");
            await LaunchedApp.Until(() => app.Prosthesis.Steps == 0);
            // After the reset, element 7 shows 0.
            await ShownAsync("Reset\n[7] Label: 0\n");
        }

        [Fact]
        public async Task EveryPageShowsTheBatteryTheConnectionAndTheBatteryWarnings()
        {
            await StartBoundAsync();
            var myModes = await app.ViewModelAsync<MyModesViewModel>();
            // The simulated prosthesis starts at 80 % battery; the test waits for that and an
            // authorized link before changing anything.
            await LaunchedApp.Until(() => myModes.BatteryPercentage == 80 && myModes.ConnectionState == BluetoothState.Authorized);

            // The info bar tells of it (its detail may be collapsed), on the next page too.
            app.Prosthesis.Battery = 15;
            // At 15 % the info bar shows a warning.
            await InfoBarAsync("Warning", "Battery at 15 %. Charge Simulated prosthesis soon.");
            // The warning carries over to the next page.
            Assert.Contains("[1] Info: ic_warning_symbol.png | Warning |", app.OpenMenuLine("Settings"));
            var settings = await app.ViewModelAsync<SettingsViewModel>();
            // The Settings view model also reports the battery and the link.
            Assert.Equal((15, BluetoothState.Authorized), (settings.BatteryPercentage, settings.ConnectionState));
            await InfoBarAsync("Warning", "Battery at 15 %. Charge Simulated prosthesis soon.");

            app.Prosthesis.Battery = 0;
            // At 0 % the warning becomes an error.
            await InfoBarAsync("Error", "The battery of Simulated prosthesis is almost empty. Charge it now.");
        }

        private async Task InfoBarAsync(string title, string detail)
        {
            // The page on top, once it is a CockpitBasicPage.
            var page = await app.PageAsync<CockpitBasicPage>();
            // The info bar's properties are read on the main looper; Result blocks the polling
            // loop until that read has finished.
            await LaunchedApp.Until(() => app.Run(() => page.InfoBarShow && page.InfoBarMessage == title && page.InfoBarDetailMessage == detail).Result);
        }

        [Fact]
        public async Task StoredDevicesAreListedRenamedSelectedDeletedAndAdded()
        {
            await StartBoundAsync();
            // A second device is stored directly, with deep sleep set, so that selecting it cannot
            // bring the app online.
            var spare = new MELTAZA.LANLEBEX.Cockpit.Core.Entities.OBDevice { Address = "00:80:25:4A:00:02", Name = "OB_3B1[3]_SN2024070001", CustomName = "Spare", DeepSleepMode = true };
            await app.Run(() => LaunchedApp.Get<ICockpitDeviceService>().SaveDevice(spare));
            Assert.Contains("Item: Simulated prosthesis | SN2024071234", app.OpenMenuLine("Manage components"));

            Execute("tap Edit");
            // Each stored device has Select and Delete buttons named after its serial number.
            var dialog = Execute("tap 2024071234_Select");
            Assert.Contains("Rename component", dialog);
            // Types "Left leg" into element 3, the dialog's name field.
            Execute("type 3 Left leg");
            Execute("tap OK");
            Assert.Contains("Item: WasteBag-52.png | Left leg | SN2024071234", Execute("wait Left leg"));

            Execute("tap Done");
            Execute("tap 2024070001_Select");
            // The spare sleeps, so the app goes offline without connecting to it.
            await LaunchedApp.Until(() => !LaunchedApp.Get<ICockpitDeviceService>().AppIsOnline);
            await ShownAsync("Button: Edit\n");
            // Selecting the bound prosthesis again connects to it.
            Execute("tap 2024071234_Select");
            await LaunchedApp.Until(() => LaunchedApp.Get<ICockpitDeviceService>().AppIsOnline);

            Execute("tap Edit");
            Execute("tap 2024070001_Delete");
            // After the delete, the list no longer shows the spare.
            Assert.DoesNotContain("Spare", Execute("wait Done"));
            Execute("tap Done");
            Execute("tap ButtonAddDevice");
            // Adding a device opens the binding wizard's page.
            Assert.Equal("DEVICE_BINDING_PAGE", LaunchedApp.PageKey);
        }

        [Fact]
        public async Task AboutShowsTheDeviceTheLicencesAndTheLicenceTerms()
        {
            await StartBoundAsync();
            // Unnumbered lets the check read each label straight after its value's label, whatever
            // numbers the page gives them.
            Assert.Contains("Label: Serial number\nLabel: 2024071234\nLabel: Ruleset version\nLabel: 2.3\nLabel: Firmware version\nLabel: v1.8.2", Unnumbered(app.OpenMenuLine("About")));

            Assert.Contains("Dialog:", Execute("tap Licences"));
            Execute("back");
            Assert.Contains("Dialog:", Execute("tap Licence terms"));
        }

        [Fact]
        public async Task TheLinkIsClosedWhenTheAppSleepsAndOpenedAgainWhenItResumes()
        {
            await StartBoundAsync();
            var myModes = await app.ViewModelAsync<MyModesViewModel>();
            // Sending the app to sleep must close the link on both ends.
            Execute("sleep");
            await LaunchedApp.Until(() => !app.Prosthesis.Authenticated && !myModes.AppIsOnline);
            Execute("resume");
            // On resume, the app authenticates again and its link is authorized.
            await LaunchedApp.Until(() => app.Prosthesis.Authenticated && myModes.AppIsOnline && myModes.ConnectionState == BluetoothState.Authorized);
        }
    }
}
