/*
 * Scanning contract that also provides channels. StartScan and StopScan control discovery, which
 * is reported through DeviceDiscovered and DeviceDiscoveryFinished. ScanDevicesAsync returns its
 * result as a list, while ScanningDuration is settable and DeviceList is observable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;

namespace MELTAZA.LANLEBEX.Bluetooth
{
    public interface IBluetoothManager : IChannelProvider
    {
        ObservableCollection<IBluetoothDataSource> DeviceList { get; }
        bool IsScanning { get; }
        TimeSpan ScanningDuration { get; set; }
        void StartScan();
        Task<List<IBluetoothDataSource>> ScanDevicesAsync();

        void StopScan();

        event EventHandler DeviceDiscoveryFinished;
        event BluetoothDataSourceDiscoveredEventHandler DeviceDiscovered;

        List<IBluetoothDataSource> BondedDevices { get; }
    }
}
