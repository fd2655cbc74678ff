/*
 * Extends IVirtualDataSource with an address, connection kind, status, bond events and device
 * authorization. Handlers of DeviceAuthorizationRequest answer through AuthorizeDevice, optionally
 * passing a code.
 */
using System;
using MELTAZA.LANLEBEX.Bluetooth.Events;
using MELTAZA.LANLEBEX.DeviceRemoting;

namespace MELTAZA.LANLEBEX.Bluetooth
{
    public interface IBluetoothDataSource : IVirtualDataSource
    {
        string Address { get; set; }
        BluetoothDataType ConnectionType { get; }
        DataSourceStatus Status { get; }

        event EventHandler BluetoothBondingCorrupt;
        event EventHandler<DeviceBondStateChangedEventArgs> BluetoothBondingStateChanged;
        event EventHandler<BluetoothAuthorizationRequestEventArgs> DeviceAuthorizationRequest;
        bool AuthorizeDevice(string code = null);
    }
}
