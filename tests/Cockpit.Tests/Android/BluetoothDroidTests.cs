using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Cockpit.Tests.DeviceStack;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.Bluetooth;
using MELTAZA.LANLEBEX.Bluetooth.Classic;
using MELTAZA.LANLEBEX.Bluetooth.Droid;
using MELTAZA.LANLEBEX.Bluetooth.Droid.Classic;
using MELTAZA.LANLEBEX.Core;
using MELTAZA.LANLEBEX.Core.Droid.Trace;
using MELTAZA.LANLEBEX.DeviceRemoting;
using MELTAZA.LANLEBEX.DeviceRemoting.Authentication;
using MELTAZA.LANLEBEX.Vienna.Core.Services;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE;
using Prosthesis;
using Xunit;

namespace Cockpit.Tests.Android
{
    /// <summary>
    /// MELTAZA.LANLEBEX.Bluetooth.Droid on the Android stand-in's radio, with the simulated prosthesis in range, driven from
    /// the main thread as the app drives it.
    /// </summary>
    [Collection("Android")]
    public class BluetoothDroidTests
    {
        /// <summary>
        /// Every wait is bounded by this, so a callback that never comes fails the test after five
        /// seconds instead of hanging it.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Reuses a main looper if one exists and otherwise starts one; field initializers run
        /// before the constructor, so this is done before any work goes to the main thread.
        /// </summary>
        private readonly Looper mainLooper = Looper.MainLooper ?? Looper.StartMainLooperThread();
        private readonly ProsthesisDevice prosthesis = new ProsthesisDevice();
        private readonly UneDeviceDriver driver;
        private ViennaBluetoothService service;

        public BluetoothDroidTests()
        {
            // SimpleIoc.Default is static and outlives each test instance, so it is cleared before
            // this test's registrations are made.
            SimpleIoc.Default.Reset();
            OBTrace_Droid.Init();
            SimpleIoc.Default.Register<IBluetoothClassicManager, BluetoothClassicManager_Droid>();
            DIProvider.Init(new ProsthesisLink.Container());
            // The prosthesis becomes a known remote device under its Bluetooth name and address,
            // with its Serve method passed along with them.
            BluetoothAdapter.DefaultAdapter.AddRemoteDevice(prosthesis.Settings.BluetoothName, prosthesis.Settings.Address, prosthesis.Serve);
            driver = new UneDeviceDriver();
            OnMainThread(() => service = new ViennaBluetoothService(driver));
        }

        /// <summary>
        /// Send runs the action synchronously, so variables assigned inside it are already set when
        /// this returns.
        /// </summary>
        private static void OnMainThread(Action action) => Application.SynchronizationContext.Send(_ => action(), null);

        [Fact]
        public async Task ScanReportsTheProsthesisByItsNameAndStops()
        {
            var names = new List<string>();
            var finished = new TaskCompletionSource<bool>();
            service.OnDeviceDiscovered += device => names.Add(device.Name);
            // TrySetResult does not throw if the scan-finished event is raised more than once.
            service.OnDeviceScanFinished += devices => finished.TrySetResult(true);
            // Android reports a device first without a name and again once the name is resolved.
            var reports = new[]
            {
                BluetoothAdapter.DefaultAdapter.AddRemoteDevice(null, "00:11:22:33:44:66", null),
                BluetoothAdapter.DefaultAdapter.AddRemoteDevice("Named later", "00:11:22:33:44:66", null)
            };

            // Starting the scan and sending both broadcasts in one main-thread call makes both
            // reports arrive after the scan has begun.
            OnMainThread(() =>
            {
                service.ScanForDevices();
                foreach (var report in reports)
                {
                    Application.Context.SendBroadcast(new Intent(BluetoothDevice.ActionFound).PutExtra(BluetoothDevice.ExtraDevice, report));
                }
            });
            // WaitAsync throws a TimeoutException if the scan has not finished within five
            // seconds.
            await finished.Task.WaitAsync(Timeout);

            Assert.Contains(prosthesis.Settings.BluetoothName, names);
            Assert.Contains("Named later", names);
            // Once the scan has finished, neither the service nor the adapter may still be
            // discovering.
            Assert.False(service.IsScanning || BluetoothAdapter.DefaultAdapter.IsDiscovering);
        }

        [Fact]
        public async Task ConnectsOverRfcommAuthenticatesReadsTheBatterySwitchesTheModeAndDisconnects()
        {
            Task<bool> connect = null;
            OnMainThread(() => connect = service.ConnectDeviceAsync(prosthesis.Settings.Address, CancellationToken.None));
            Assert.True(await connect.WaitAsync(Timeout));
            // IsType also returns the source with its concrete type, so its Status can be checked
            // after the disconnect.
            var source = Assert.IsType<SppDataSource_Droid>(driver.Channel.Source);
            Assert.Equal(BluetoothState.Connected, service.CurrentState);

            var authentication = await service.SendPinAsync(prosthesis.Settings.Pin).WaitAsync(Timeout);
            Assert.Equal(AuthenticationResult.AuthenticationResultType.Success, authentication.Result);
            await driver.LoadDeviceConfigAsync(progress => { }, Timeout);
            Assert.Equal(prosthesis.Settings.Battery, await driver.GetBatteryPercentageAsync(Timeout));
            Assert.True(await driver.SetModeAsync(1, Timeout));
            // The mode is checked on the simulated device itself, not only through the reply.
            Assert.Equal(1, prosthesis.ActiveMode);

            await service.DisconnectDeviceAsync().WaitAsync(Timeout);
            Assert.Equal(DataSourceStatus.Closed, source.Status);
            // The state is polled because it may change only after the disconnect task has
            // completed; SpinUntil gives false on timeout, which fails the assert.
            Assert.True(SpinWait.SpinUntil(() => service.CurrentState == BluetoothState.Disconnected, Timeout));
            Assert.True(SpinWait.SpinUntil(() => !prosthesis.Authenticated, Timeout));
        }

        [Fact]
        public async Task AdapterServiceReportsTheStateAndEnablesTheRadio()
        {
            // The radio is switched off so that enabling it can be tested; the finally block
            // switches it back on, because the default adapter is shared by later tests.
            BluetoothAdapter.DefaultAdapter.Disable();
            try
            {
                BluetoothAdapterService_Droid adapterService = null;
                OnMainThread(() => adapterService = new BluetoothAdapterService_Droid(new Activity()));
                var poweredOn = new TaskCompletionSource<bool>();
                // The handler is attached before EnableBluetooth is called, so the PoweredOn
                // change cannot be raised before anyone listens.
                adapterService.BluetoothStateChanged += (sender, e) =>
                {
                    if (e.NewState == BluetoothAdapterState.PoweredOn) poweredOn.TrySetResult(true);
                };
                Assert.False(adapterService.IsEnabled);
                Assert.Equal(BluetoothAdapterState.PoweredOff, adapterService.BluetoothAdapterState);

                Assert.True(await adapterService.EnableBluetooth());
                Assert.True(adapterService.IsEnabled);
                Assert.True(await poweredOn.Task.WaitAsync(Timeout));
                Assert.Equal(BluetoothAdapterState.PoweredOn, adapterService.BluetoothAdapterState);
            }
            finally
            {
                BluetoothAdapter.DefaultAdapter.Enable();
            }
        }
    }
}
