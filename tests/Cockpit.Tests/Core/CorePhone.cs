using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.Bluetooth;
using Cockpit.Tests.UI;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.Bluetooth.Classic;
using MELTAZA.LANLEBEX.Bluetooth.Droid.Classic;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core;
using MELTAZA.LANLEBEX.Core.Droid.Services;
using MELTAZA.LANLEBEX.Core.Droid.Timer;
using MELTAZA.LANLEBEX.Core.Droid.Trace;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Timer;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.Storage.Core;
using MELTAZA.LANLEBEX.Vienna.Core.Services;
using Prosthesis;
using Xunit;

namespace Cockpit.Tests.Core
{
    /// <summary>
    /// The phone the app's services run on: the main thread, the radio with the simulated
    /// prosthesis in range, the app's database folder and the platform's key store, all kept
    /// when the services are started again. The prosthesis's wearer stands still, so the tests
    /// count its strides.
    /// </summary>
    internal sealed class CorePhone : IDisposable
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        public readonly ProsthesisDevice Prosthesis = new ProsthesisDevice(new ProsthesisSettings { StridesPerMinute = 0 });
        public readonly KeyStore Keys = new KeyStore();
        public readonly MigrationDouble Migration = new MigrationDouble();
        public readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        private readonly MainLooperFixture mainThread;

        public CorePhone(MainLooperFixture mainThread)
        {
            this.mainThread = mainThread;
            Prosthesis.ServiceDates[1] = DateTime.Today.AddYears(1);
            BluetoothAdapter.DefaultAdapter.AddRemoteDevice(Prosthesis.Settings.BluetoothName, Prosthesis.Settings.Address, Prosthesis.Serve);
        }

        public T Get<T>() => SimpleIoc.Default.GetInstance<T>();

        public Task<T> Run<T>(Func<Task<T>> work) => mainThread.Run(work);

        public Task Run(Action work) => mainThread.Run(work);

        /// <summary>
        /// Registers the services on the main thread as MainActivity (the platform's) and then
        /// App do, configuring the database on the way; polls every 100 ms.
        /// </summary>
        public Task StartAsync() => Run(async () =>
        {
            SimpleIoc.Default.Reset();
            SimpleIoc.Default.Register<ITrace, OBTrace_Droid>();
            SimpleIoc.Default.Register<IMetronomeFactory, OBMetronomeFactory>();
            SimpleIoc.Default.Register<IBluetoothClassicManager, BluetoothClassicManager_Droid>();
            SimpleIoc.Default.Register<IDispatcherService, DispatcherService_Droid>();
            SimpleIoc.Default.Register<IDatabaseConnection>(() => new FolderConnection(Folder, Get<IDatabaseSecurityService>()));
            SimpleIoc.Default.Register<IEncryptionService>(() => Keys);
            SimpleIoc.Default.Register<IDatabaseMigrationService>(() => Migration);
            DIProvider.Init(new Container());

            SimpleIoc.Default.Register<IBuildInformationService, BuildInformationService>();
            SimpleIoc.Default.Register<IDeviceDatabaseService, DeviceDatabaseService>();
            SimpleIoc.Default.Register<IDatabaseService, OBDatabaseService>();
            SimpleIoc.Default.Register<ICockpitAppLifeCycleService, CockpitAppLifeCycleService>(true);
            SimpleIoc.Default.Register<DatabaseConfiguration>();
            SimpleIoc.Default.Register<IDatabaseSecurityService, CockpitDatabaseSecurityService>();
            await Get<DatabaseConfiguration>().ConfigureDatabase();
            SimpleIoc.Default.Register<ISettingsService, SettingsService>();
            SimpleIoc.Default.Register<ICockpitBluetoothService, CockpitBluetoothService>();
            SimpleIoc.Default.Register<ICockpitDeviceService, CockpitDeviceService>();
            SimpleIoc.Default.Register<ICockpitDevicePollingService, CockpitDevicePollingService>();
            ((DevicePollingService)Get<ICockpitDevicePollingService>()).PollingInterval = 100;
            return 0;
        });

        /// <summary>
        /// The app is closed, the link with it, and started again.
        /// </summary>
        public async Task RestartAsync()
        {
            Get<ICockpitDevicePollingService>().StopStatusPolling();
            await Run(async () =>
            {
                await Get<ICockpitBluetoothService>().DisconnectDeviceAsync();
                return 0;
            });
            await StartAsync();
        }

        /// <summary>
        /// Binds the prosthesis as the binding wizard does: scan, connect with the PIN, load the
        /// configuration, make it the active device.
        /// </summary>
        public async Task<OBDevice> BindAsync(List<double> progress = null)
        {
            var bluetooth = Get<ICockpitBluetoothService>();
            var found = new TaskCompletionSource<OBDevice>();
            bluetooth.DeviceDiscovered += (sender, device) => found.TrySetResult(device);
            await Run(() => bluetooth.ScanForDevices());
            var prosthesis = await found.Task.WaitAsync(Timeout);
            return await Run(async () =>
            {
                Assert.True(await bluetooth.ConnectDeviceAsync(prosthesis, Prosthesis.Settings.Pin));
                await bluetooth.LoadDeviceConfigurationAsync(prosthesis, p => progress?.Add(p));
                await Get<ICockpitDeviceService>().SetActiveDeviceAsync(prosthesis);
                return prosthesis;
            });
        }

        /// <summary>
        /// Waits until the condition holds, as the app's state changes on the link's threads.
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
            Get<ICockpitDevicePollingService>()?.StopStatusPolling();
            Get<ICockpitBluetoothService>()?.DisconnectDeviceAsync().Wait(Timeout);
            DIProvider.Init(null);
            DeleteFolder(Folder);
        }

        /// <summary>
        /// Deletes an app's data folder. Its databases stay in SQLite's pool: closing them while a
        /// query of the app, or of an app an earlier test left, still runs would crash the
        /// process; a write may still put a file in the folder being deleted, so it is tried again.
        /// </summary>
        public static void DeleteFolder(string folder)
        {
            Until(() =>
            {
                try
                {
                    Directory.Delete(folder, true);
                    return true;
                }
                catch (IOException)
                {
                    return false;
                }
            }).Wait();
        }

        /// <summary>
        /// The platform's key store.
        /// </summary>
        public class KeyStore : Dictionary<string, string>, IEncryptionService
        {
            public Task<string> GetAsync(string key) => Task.FromResult(TryGetValue(key, out var value) ? value : null);

            public Task SetAsync(string key, string value)
            {
                this[key] = value;
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// The migration of an earlier app version's data: counts its runs, and fails when told.
        /// </summary>
        public class MigrationDouble : IDatabaseMigrationService
        {
            public int Runs;
            public Exception Failure;

            public Task MigrateAsync(IDatabaseService databaseService)
            {
                Runs++;
                return Failure == null ? Task.CompletedTask : Task.FromException(Failure);
            }
        }

        private class FolderConnection : BaseDatabaseConnection
        {
            private readonly string folder;

            public FolderConnection(string folder, IDatabaseSecurityService securityService) : base(securityService)
            {
                this.folder = folder;
            }

            protected override string ComposePathInternal(string databaseName) => Path.Combine(folder, databaseName + ".db3");
        }

        /// <summary>
        /// The app's DIProvider container over SimpleIoc, as App hands it to DIProvider.
        /// </summary>
        private class Container : IDependencyRegistrationContainer
        {
            public void Register<TInterface, TClass>() where TInterface : class where TClass : class, TInterface => SimpleIoc.Default.Register<TInterface, TClass>();
            public void Register<TClass>() where TClass : class => SimpleIoc.Default.Register<TClass>();
            public void Register<TClass>(Func<TClass> factory) where TClass : class => SimpleIoc.Default.Register(factory);
            public bool IsRegistered<TInterface>() => SimpleIoc.Default.IsRegistered<TInterface>();
            public TInterface Resolve<TInterface>() where TInterface : class => SimpleIoc.Default.GetInstance<TInterface>();
        }
    }
}
