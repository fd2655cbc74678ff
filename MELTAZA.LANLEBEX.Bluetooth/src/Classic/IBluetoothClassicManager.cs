using System;
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;

namespace MELTAZA.LANLEBEX.Bluetooth.Classic
{
    /// <summary>
    /// Finds classic serial devices and hands out channels to them; RequestSpecificChannel comes
    /// from IChannelProvider.
    /// </summary>
    public interface IBluetoothClassicManager : IChannelProvider
    {
        bool IsScanning { get; }
        void StartScan();
        void StopScan();

        event EventHandler DeviceDiscoveryFinished;
        event BluetoothDataSourceDiscoveredEventHandler DeviceDiscovered;
    }
}
