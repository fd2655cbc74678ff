using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cockpit.Tests.UI;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.Cockpit.Core.Exceptions;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Storage.Core;
using Prosthesis;
using SQLite;
using Xunit;

namespace Cockpit.Tests.Core
{
    /// <summary>
    /// The jobs of Cockpit.Core's device, storage, settings and life cycle services, registered as
    /// the app registers them, on the Android stand-in with the simulated prosthesis in range.
    /// </summary>
    [Collection(MainLooperCollection.Name)]
    public sealed class CoreServicesTests : IDisposable
    {
        private readonly CorePhone phone;

        public CoreServicesTests(MainLooperFixture mainThread)
        {
            phone = new CorePhone(mainThread);
            phone.StartAsync().Wait();
        }

        public void Dispose() => phone.Dispose();

        private ICockpitDeviceService DeviceService => phone.Get<ICockpitDeviceService>();

        [Fact]
        public async Task BindingStoresSelectsAndActivatesTheDeviceWhichIsSelectedAfterARestart()
        {
            var progress = new List<double>();
            var device = await phone.BindAsync(progress);

            Assert.Equal(phone.Prosthesis.Settings.Address, device.Address);
            Assert.Equal(phone.Prosthesis.Settings.Serial, device.SerialNumber);
            Assert.Equal(phone.Prosthesis.Settings.Ruleset, device.RulesetVersion);
            Assert.Equal(phone.Prosthesis.ServiceDates[1], device.NextService);
            Assert.Equal(phone.Prosthesis.Configuration.Name, device.CustomName);
            Assert.True(progress.Count >= 3 && progress.Last() == 1 && progress.SequenceEqual(progress.OrderBy(p => p)));
            Assert.True(DeviceService.AppIsOnline);
            Assert.Equal(BluetoothState.Authorized, phone.Get<ICockpitBluetoothService>().ConnectionState);

            await phone.RestartAsync();
            await CorePhone.Until(() => !phone.Prosthesis.Authenticated);
            var selected = await phone.Run(() => DeviceService.GetSelectedDevice(forceLoadingFromDb: true));
            Assert.Equal(device.Address, selected.Address);
            Assert.True(selected.IsSelected);
            await phone.Run(async () =>
            {
                await DeviceService.SetActiveDeviceAsync(selected);
                return 0;
            });
            Assert.True(DeviceService.AppIsOnline);
            Assert.True(phone.Prosthesis.Authenticated);
            Assert.Equal(3, DeviceService.DeviceConfiguration.Modes.Count);
        }

        [Fact]
        public async Task SwitchingTheModeRaisesItsEventAndTheSupportFollowsTheConfiguration()
        {
            await phone.BindAsync();
            var changed = 0;
            DeviceService.CurrentlySelectedModeIndexChanged += (sender, e) => changed++;

            Assert.True(await DeviceService.SetModeAsync(2));
            Assert.Equal(1, changed);
            Assert.Equal(2, phone.Prosthesis.ActiveMode);
            Assert.Equal(2, DeviceService.CurrentlySelectedModeIndex);
            Assert.False(DeviceService.CurrentModeIsSafetyMode());
            Assert.True(DeviceService.FunctionsSupportedByMode(0) && DeviceService.FunctionsSupportedByMode(1));
            Assert.False(DeviceService.FunctionsSupportedByMode(2));
            Assert.True(DeviceService.SettingsSupportedByDevice() && DeviceService.FunctionsSupportedByDevice());
            Assert.True(DeviceService.StatesSupportedByDevice && DeviceService.HeelHeightStateSupportedByDevice);
            Assert.False(DeviceService.TherapySupportedByDevice);

            // The device falls back to a mode it does not list: its safety mode.
            phone.Prosthesis.ActiveMode = 7;
            await CorePhone.Until(() => DeviceService.CurrentlySelectedModeIndex == 7);
            Assert.Equal(2, changed);
            Assert.True(DeviceService.CurrentModeIsSafetyMode());
        }

        [Fact]
        public async Task PollingReportsBatteryConnectionAndADeviceStateMessageForAWarning()
        {
            var updates = new List<DevicePollingValues>();
            phone.Get<ICockpitDevicePollingService>().DeviceStateUpdated += values =>
            {
                lock (updates) updates.Add((DevicePollingValues)values);
            };
            phone.Prosthesis.Battery = 42;
            await phone.BindAsync();

            Func<DevicePollingValues, bool> polled = v => v.BatteryPercentage == 42 && v.ConnectionState == BluetoothState.Authorized;
            await CorePhone.Until(() => { lock (updates) return updates.Any(polled); });
            lock (updates) Assert.Equal(DeviceStateMessage.NoWarning, updates.Last(polled).DeviceStateMessage);

            phone.Prosthesis.ErrorCode = 1;
            await CorePhone.Until(() => phone.Get<ICockpitDevicePollingService>().DeviceStateMessage == DeviceStateMessage.WarningErrorState);
            phone.Prosthesis.Charging = true;
            await CorePhone.Until(() => phone.Get<ICockpitDevicePollingService>().DeviceStateMessage == DeviceStateMessage.Charging);
        }

        [Fact]
        public async Task TheLinkClosesOnSleepAndComesBackOnResume()
        {
            await phone.BindAsync();
            var lifeCycle = (CockpitAppLifeCycleService)phone.Get<ICockpitAppLifeCycleService>();

            await phone.Run(() => lifeCycle.AppEnterModeSleeping());
            await CorePhone.Until(() => !DeviceService.AppIsOnline && !phone.Prosthesis.Authenticated);
            Assert.Equal(BluetoothState.Disconnected, phone.Get<ICockpitDevicePollingService>().ConnectionState);

            await phone.Run(() => lifeCycle.AppEnterModeResuming());
            await CorePhone.Until(() => DeviceService.AppIsOnline && phone.Prosthesis.Authenticated);
        }

        [Fact]
        public async Task SettingsSurviveARestart()
        {
            var settings = phone.Get<ISettingsService>();
            Assert.True(string.IsNullOrEmpty(settings.SelectedLanguage));
            settings.SelectedLanguage = "de";
            settings.SelectedCountryCode = "AT";
            settings.AppUsageConsentAccepted = true;
            await settings.SaveChangesAsync();

            await phone.RestartAsync();
            settings = phone.Get<ISettingsService>();
            Assert.Equal(("de", "AT", true, false), (settings.SelectedLanguage, settings.SelectedCountryCode, settings.AppUsageConsentAccepted, settings.CpFeaturesActive));
        }

        [Fact]
        public async Task ConfigureDatabaseCreatesTheTablesOrAddsMissingColumnsMigratesAndReportsAFailedMigration()
        {
            // The fixture configured a fresh database: its tables exist, its key is kept.
            Assert.Equal(1, phone.Migration.Runs);
            Assert.Empty(await DeviceService.GetStoredDevicesAsync());
            var key = Assert.Single(phone.Keys).Value;

            // An earlier app version's devices table, without most of today's columns.
            var database = phone.Get<IDatabaseService>();
            await database.QueryAsync<OBDevice>("drop table OBDevice");
            await database.QueryAsync<OBDevice>("create table OBDevice (Address varchar primary key, Name varchar)");
            await database.QueryAsync<OBDevice>("insert into OBDevice (Address, Name) values (?, ?)", "00:11", "OB_3B1[3]_SN1");
            await phone.RestartAsync();
            Assert.Equal(2, phone.Migration.Runs);
            Assert.Equal(key, Assert.Single(phone.Keys).Value);
            var device = Assert.Single(await DeviceService.GetStoredDevicesAsync());
            device.CustomName = "Left";
            await DeviceService.SaveDevice(device);
            Assert.Equal("Left", Assert.Single(await DeviceService.GetStoredDevicesAsync()).CustomName);

            phone.Migration.Failure = SQLiteException.New(SQLite3.Result.Error, "no such table");
            var failure = await Assert.ThrowsAsync<SqlMigrationException>(() => phone.Get<DatabaseConfiguration>().ConfigureDatabase());
            Assert.Same(phone.Migration.Failure, failure.InnerException);
        }
    }
}
