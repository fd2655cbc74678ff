/*
 * Drives the device screens' view models end to end and checks both their state and the state of
 * `phone.Prosthesis` that results. xUnit builds a new instance of the class for each test, so each
 * test gets its own `CorePhone`, started in the constructor and disposed afterwards, plus an
 * `AppDouble` that records navigation and supplies prompt input. View models are resolved from the
 * default `SimpleIoc` container on the main thread by `BindAsync`, and `ShowAsync` also runs
 * `OnAppearing` on them. Commands and property sets on view models are issued through `phone.Run`.
 * Asynchronous results are then awaited with `CorePhone.Until` rather than read at once. All tests
 * but the wizard one call `phone.BindAsync` first, so that a bound device exists before a page is
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Cockpit.Tests.Api;
using Cockpit.Tests.Core;
using Cockpit.Tests.UI;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.Cockpit.Api.DeviceDataService;
using MELTAZA.LANLEBEX.Cockpit.Api.RestService;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel.DeviceBindingWizard;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel.FunctionView;
using MELTAZA.LANLEBEX.Core.Trace;
using Xunit;

namespace Cockpit.Tests.ViewModels
{
    /// <summary>
    /// The jobs of the device screens, through their view models as the pages bind them, on the
    /// Cockpit.Core services, the Android stand-in and the simulated prosthesis.
    /// </summary>
    [Collection(MainLooperCollection.Name)]
    public sealed class DeviceViewModelTests : IDisposable
    {
        /// <summary>
        /// The phone for this test only, because each test runs on a fresh instance of the class.
        /// </summary>
        private readonly CorePhone phone;
        /// <summary>
        /// Tests read `app.Shown` for the pages navigated to, most recent last. They set
        /// `app.Input` as the text the next rename prompt returns.
        /// </summary>
        private readonly AppDouble app = new AppDouble();

        /// <summary>
        /// `StartAsync` is waited on synchronously because a constructor cannot await. Every test
        /// assumes the phone is already started.
        /// </summary>
        public DeviceViewModelTests(MainLooperFixture mainThread)
        {
            phone = new CorePhone(mainThread);
            phone.StartAsync().Wait();
            app.Register();
        }

        public void Dispose() => phone.Dispose();

        /// <summary>
        /// Resolved from the phone on each access rather than cached.
        /// </summary>
        private ICockpitDeviceService DeviceService => phone.Get<ICockpitDeviceService>();

        /// <summary>
        /// The view model as ViewModelBinder binds it, on the main thread.
        /// </summary>
        private Task<T> BindAsync<T>() where T : ViewModelBase => phone.Run(() =>
        {
            // Registering the concrete type lets `Get<T>` construct it with its dependencies;
            // doing both inside `Run` means the constructor executes on the main thread.
            SimpleIoc.Default.Register<T>();
            return Task.FromResult(phone.Get<T>());
        });

        /// <summary>
        /// The page's view model after the page appeared.
        /// </summary>
        private async Task<T> ShowAsync<T>() where T : BasicPageViewModel
        {
            var viewModel = await BindAsync<T>();
            // The returned 0 only gives the async lambda a result for `phone.Run` to carry; it is
            // discarded.
            await phone.Run(async () =>
            {
                await viewModel.OnAppearing();
                return 0;
            });
            return viewModel;
        }

        /// <summary>
        /// `ICommand.Execute` returns void, so this task completing does not mean asynchronous work
        /// started by the command has finished; callers follow it with `CorePhone.Until`.
        /// </summary>
        private Task Execute(ICommand command, object parameter = null) => phone.Run(() => command.Execute(parameter));

        [Fact]
        public async Task TheWizardBindsTheProsthesisFromScanToFinishAndAWrongPinEndsInTheFailurePage()
        {
            // The same `auth` feeds both the data service and the registration service, so the
            // consent accepted through the wizard can be read back from `deviceData` afterwards.
            var (auth, _, _) = await ApiFixture.SignedInUserAsync();
            var deviceData = new DeviceDataService(new RestClientFactory(), new DeviceDataServiceConfig(), auth);
            // These factories are registered before the wizard is bound, so the wizard is built
            // with them.
            SimpleIoc.Default.Register<IRegistrationService>(() => new WebRegistrationService(auth, phone.Get<ISettingsService>(), phone.Get<ITrace>()));
            SimpleIoc.Default.Register<IDeviceDataService>(() => deviceData);
            var wizard = await BindAsync<DbwViewModel>();
            await phone.Run(() => wizard.OnAppearing());

            // The page name given as parameter moves the wizard to the device list, which starts
            // the scan.
            await Execute(wizard.NextCommand, "DeviceList");
            // The scanning indicator goes when the scan ends.
            await CorePhone.Until(() => wizard.ListViewItems.ToArray() is [OBDevice]);
            // The pattern on the line above has already proved there is exactly one item and that
            // it is an `OBDevice`.
            var device = (OBDevice)wizard.ListViewItems[0];
            Assert.Equal(phone.Prosthesis.Settings.Address, device.Address);

            // Run twice, before each PIN attempt, because returning to the serial-number page
            // after a failure requires consent to be given again.
            async Task RegisterAsync()
            {
                await CorePhone.Until(() => wizard.ActivePage == DbwPage.SerialNumber);
                Assert.Contains("uploads the data", wizard.ConsentLayoutViewModel.AcceptConsentText);
                // The consent starts unaccepted each time the page is reached.
                Assert.False(wizard.UserHasAgreed);
                await phone.Run(() => wizard.ConsentLayoutViewModel.IsConsentAccepted = true);
                await Execute(wizard.RegisterCommand);
                await CorePhone.Until(() => wizard.ActivePage == DbwPage.SimplePinCode);
            }
            await phone.Run(() => wizard.SelectedDevice = device);
            await RegisterAsync();
            Assert.True(await deviceData.GetHasAcceptedConsentAsync());

            // A PIN the prosthesis rejects must end on `RegistrationFailed` and leave the
            // prosthesis unauthenticated.
            await phone.Run(() => wizard.PinCode = "0000");
            await Execute(wizard.ConnectCommand);
            await CorePhone.Until(() => wizard.ActivePage == DbwPage.RegistrationFailed);
            Assert.False(phone.Prosthesis.Authenticated);

            // Going back to `SerialNumber` restarts registration without a new scan;
            // `SelectedDevice` keeps the scanned device.
            await Execute(wizard.NextCommand, "SerialNumber");
            await RegisterAsync();
            await phone.Run(() => wizard.PinCode = phone.Prosthesis.Settings.Pin);
            await Execute(wizard.ConnectCommand);
            await CorePhone.Until(() => wizard.ActivePage == DbwPage.Finished);
            // A progress of 1 means the loading after authentication ran to completion.
            Assert.Equal(1, wizard.LoadingProgress);
            var selected = await phone.Run(() => DeviceService.GetSelectedDevice(forceLoadingFromDb: true));
            // The tuple checks in one assertion that the stored selection is the scanned address,
            // is marked selected and that the app is online.
            Assert.Equal((device.Address, true, true), (selected.Address, selected.IsSelected, DeviceService.AppIsOnline));

            await Execute(wizard.WizardCompleteCommand);
            // Completing the wizard navigates to the modes page.
            Assert.Equal("MYMODES_PAGE", app.Shown.Last());
        }

        [Fact]
        public async Task ChoosingAModeSwitchesTheDeviceToIt()
        {
            await phone.BindAsync();
            var myModes = await ShowAsync<MyModesViewModel>();
            // Titles carry a 1-based index, so the third mode reads "3. Skiing".
            Assert.Equal(new[] { "1. Standard", "2. Cycling", "3. Skiing" }, myModes.MyModes.Select(m => m.TitleWithIndex));
            Assert.Equal("ic_mode_2.png", myModes.MyModes[2].Image);
            // Initially the first mode is selected and every mode is available.
            Assert.True(myModes.MyModes[0].Selected && myModes.MyModes.All(m => m.IsAvailable));

            // The mode item is the command parameter; choosing index 2 must make the prosthesis
            // report active mode 2.
            await Execute(myModes.MyModeSelectedCommand, myModes.MyModes[2]);
            await CorePhone.Until(() => myModes.MyModes[2].Selected && !myModes.MyModes[0].Selected);
            Assert.Equal(2, phone.Prosthesis.ActiveMode);
        }

        [Fact]
        public async Task ASliderIsChangedOnTheDeviceThenResetAndKeptWithinItsOffsets()
        {
            var deviceSliders = phone.Prosthesis.Configuration.Sliders;
            // The third slider is put at its upper limit before binding, so the page must show it
            // able to decrease but not increase.
            deviceSliders[2].Adj = deviceSliders[2].Hig;
            await phone.BindAsync();
            var settings = await ShowAsync<SettingsViewModel>();
            Assert.Equal(3, settings.Sliders.Count);
            var slider = settings.Sliders[0];
            // The first slider starts with its actual marker at 50, no adjustment and offsets from
            // -10 to 10; reset is disabled while the adjustment is 0.
            Assert.Equal((50, 0, -10, 10), (slider.ActualMarkerOffset, slider.AdjustedMarkerOffset, slider.LowOffset, slider.HighOffset));
            Assert.False(slider.ResetCommand.CanExecute(null));
            Assert.False(settings.Sliders[2].IncreaseCommand.CanExecute(null));
            Assert.True(settings.Sliders[2].DecreaseCommand.CanExecute(null));

            await Execute(slider.IncreaseCommand);
            // One increase step moves the adjustment from 0 to 2; waiting for `Busy` to clear
            // makes sure the write to the device finished.
            await CorePhone.Until(() => slider.AdjustedMarkerOffset == 2 && !slider.Busy);
            Assert.Equal(2, deviceSliders[0].Adj);
            Assert.True(slider.ResetCommand.CanExecute(null));

            // Reset returns the adjustment to 0 both in the view model and on the device.
            await Execute(slider.ResetCommand);
            await CorePhone.Until(() => slider.AdjustedMarkerOffset == 0 && !slider.Busy);
            Assert.Equal(0, deviceSliders[0].Adj);
        }

        [Fact]
        public async Task ATherapySliderIsSwitchedOnAndAllAreSwitchedOffWhileARefusedOneTurnsBack()
        {
            var deviceSliders = phone.Prosthesis.Configuration.Sliders;
            // Setting type 1 on the first two sliders makes them the only ones the therapy page
            // lists, out of three.
            deviceSliders[0].Type = deviceSliders[1].Type = 1;
            await phone.BindAsync();
            var therapy = await ShowAsync<TherapyViewModel>();
            Assert.Equal(2, therapy.Sliders.Count);
            // With no therapy slider on, disabling all is not offered.
            Assert.False(therapy.CanDisableAllSliders);

            await phone.Run(() => therapy.Sliders[0].IsToggled = true);
            await phone.Run(() => therapy.Sliders[1].IsToggled = true);
            // Toggling on writes each slider's own adjustment, 10 for the first and 20 for the
            // second.
            await CorePhone.Until(() => deviceSliders[0].Adj == 10 && deviceSliders[1].Adj == 20);
            Assert.True(therapy.CanDisableAllSliders);

            await Execute(therapy.DisableAllSlidersCommand);
            // Disabling all sets both device adjustments back to 0 and withdraws the option again.
            await CorePhone.Until(() => deviceSliders[0].Adj == 0 && deviceSliders[1].Adj == 0 && !therapy.CanDisableAllSliders);

            // Switched on, the slider's value would pass its maximum, so the device refuses it.
            deviceSliders[1].Act = 90;
            await phone.Run(() => therapy.Sliders[1].IsToggled = true);
            // The view model reverts the toggle itself when the device refuses the value, and the
            // device adjustment stays 0.
            await CorePhone.Until(() => !therapy.Sliders[1].IsToggled);
            Assert.Equal(0, deviceSliders[1].Adj);
        }

        [Fact]
        public async Task TheStatesAreReadAndOneIsReset()
        {
            await phone.BindAsync();
            var status = await ShowAsync<StatusViewModel>();
            // Only the states of the currently selected mode are listed, in device order.
            Assert.Equal(new[] { "Steps", "Error" }, status.StatesOfTheCurrentlySelectedMode.Select(s => s.Name));
            var steps = status.StatesOfTheCurrentlySelectedMode[0];
            // `StartsWith` is used because the displayed value may carry more than the number.
            Assert.StartsWith("1520", steps.Value);
            Assert.True(steps.Resetable);
            // Steps can be reset; the error state cannot.
            Assert.False(status.StatesOfTheCurrentlySelectedMode[1].Resetable);

            await Execute(steps.ResetCommand);
            await CorePhone.Until(() => steps.Value.StartsWith("0"));
            Assert.Equal(0, phone.Prosthesis.Steps);
        }

        [Fact]
        public async Task FunctionsMuteDeactivateBluetoothAndSendTheDeviceToDeepSleepFromWhichItWakes()
        {
            await phone.BindAsync();
            var functions = await ShowAsync<FunctionsViewModel>();
            Assert.True(functions.MuteStateSupported && functions.BluetoothDeactivateSupported && functions.SleepModeSupported);
            Assert.False(functions.IsMuted || functions.Busy);
            // The page key passed as parameter is the page navigated to.
            await Execute(functions.OpenFunctionCommand, "MUTE_PAGE");
            Assert.Equal("MUTE_PAGE", app.Shown.Last());

            var mute = await ShowAsync<MuteStateViewModel>();
            await Execute(mute.MuteStateCommand);
            await CorePhone.Until(() => mute.IsMuted && !mute.Busy);
            Assert.True(phone.Prosthesis.Muted);

            var bluetooth = await ShowAsync<BluetoothDeactivateViewModel>();
            await Execute(bluetooth.DeactivateBluetoothCommand);
            await CorePhone.Until(() => !phone.Prosthesis.BluetoothEnabled && !bluetooth.Busy);

            var sleep = await ShowAsync<SleepModeViewModel>();
            await Execute(sleep.ActivateDeepSleepModeCommand);
            // Entering deep sleep takes the app offline as well as setting the flag.
            await CorePhone.Until(() => sleep.DeepSleepMode && !sleep.AppIsOnline);
            Assert.True(phone.Prosthesis.Sleeping);

            // Waking goes through the page's button handler rather than a command.
            await phone.Run(() => sleep.OnDeactivateDeepSleepModeButtonClicked());
            await CorePhone.Until(() => !sleep.DeepSleepMode && sleep.AppIsOnline);
            // Nothing besides the mute page was navigated to, so sleeping and waking stay on the
            // current page.
            Assert.Empty(app.Shown.Skip(1));
        }

        [Fact]
        public async Task TheHeelHeightIsMeasuredWhileThePageHoldsTheUser()
        {
            await phone.BindAsync();
            var heelHeight = await ShowAsync<HeelHeightViewModel>();
            var measuring = new List<bool>();
            // Records each `MeasuringActive` change, so the test can check it went on during
            // measurement and off afterwards, in that order.
            heelHeight.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(HeelHeightViewModel.MeasuringActive))
                    measuring.Add(heelHeight.MeasuringActive);
            };

            await Execute(heelHeight.SetHeelHeightCommand);
            await CorePhone.Until(() => measuring.Count == 2);
            Assert.Equal(new[] { true, false }, measuring);
            Assert.True(phone.Prosthesis.HeelHeight);
        }

        [Fact]
        public async Task AStoredDeviceIsRenamedSelectedAndDeleted()
        {
            var bound = await phone.BindAsync();
            // A second device, stored already in deep sleep, so selecting it cannot bring the app
            // online.
            var spare = new OBDevice { Address = "00:80:25:4A:00:02", Name = "OB_3B1[3]_SN2024070001", CustomName = "Spare", DeepSleepMode = true };
            await phone.Run(async () =>
            {
                await DeviceService.SaveDevice(spare);
                return 0;
            });
            var manage = await ShowAsync<ManageComponentViewModel>();
            Assert.Equal(2, manage.Devices.Count);
            OBDevice Listed(string address) => manage.Devices.Single(d => d.Address == address);

            // The padded input must be stored trimmed, as "Left leg".
            app.Input = " Left leg ";
            // In edit mode, picking a device renames it through the prompt instead of selecting
            // it.
            await Execute(manage.EditModeCommand);
            await phone.Run(() => manage.DeviceSelected(Listed(bound.Address)));
            await CorePhone.Until(() => Listed(bound.Address).CustomName == "Left leg");
            // The rename also reaches the stored selected device, read here without forcing a
            // database reload.
            Assert.Equal("Left leg", (await phone.Run(() => DeviceService.GetSelectedDevice(forceLoadingFromDb: false))).CustomName);

            // Leaving edit mode makes the next pick a selection.
            await Execute(manage.EditModeCommand);
            Assert.False(manage.EditMode);
            await phone.Run(() => manage.DeviceSelected(Listed(spare.Address)));
            await CorePhone.Until(() => Listed(spare.Address).IsSelected && !Listed(bound.Address).IsSelected);
            // Selecting the sleeping spare moves the selection off the bound device and leaves the
            // app offline.
            Assert.False(DeviceService.AppIsOnline);

            await phone.Run(async () =>
            {
                await manage.DeleteDevice(Listed(spare.Address));
                return 0;
            });
            // Deleting the selected spare leaves only the bound device listed and no device
            // selected.
            Assert.Equal(bound.Address, Assert.Single(manage.Devices).Address);
            Assert.Null(manage.SelectedDevice);
        }

        [Fact]
        public async Task TheBasicPageShowsTheBatteryAndTheDeviceStateMessage()
        {
            // The battery level is set before binding, so the first reading already shows 42.
            phone.Prosthesis.Battery = 42;
            var bound = await phone.BindAsync();
            // Bound without `ShowAsync`, so `OnAppearing` is not called; the battery and
            // connection values must still arrive.
            var basicPage = await BindAsync<BasicPageViewModel>();
            var changed = new List<string>();
            basicPage.PropertyChanged += (sender, e) =>
            {
                // Locked because property changes may be raised off the test thread while the test
                // reads the list.
                lock (changed) changed.Add(e.PropertyName);
            };
            await CorePhone.Until(() => basicPage.BatteryPercentage == 42 && basicPage.ConnectionState == BluetoothState.Authorized);
            Assert.True(basicPage.AppIsOnline);
            Assert.Equal(bound.Address, basicPage.SelectedDevice.Address);
            // At 42 percent the battery is above the upper low-battery reminder threshold.
            Assert.False(basicPage.IsBatteryLevelLessThanOrEqualToUpperGX4BatteryLowReminderThreshold());

            phone.Prosthesis.Battery = 15;
            // A nonzero error code must switch the page's device message to the warning error
            // state.
            phone.Prosthesis.ErrorCode = 1;
            await CorePhone.Until(() => basicPage.DeviceStateMessage == DeviceStateMessage.WarningErrorState && basicPage.BatteryPercentage == 15);
            lock (changed) Assert.Contains(nameof(BasicPageViewModel.DeviceStateMessage), changed);
            // At 15 percent the level is at or below the upper threshold but still above the lower
            // one.
            Assert.True(basicPage.IsBatteryLevelLessThanOrEqualToUpperGX4BatteryLowReminderThreshold());
            Assert.False(basicPage.IsBatteryLevelLessThanOrEqualToLowerGX4BatteryLowReminderThreshold());
        }
    }
}
