/*
 * Adapter-level contract that reports and changes the power state, raises BluetoothStateChanged,
 * and checks, shows or deletes a device's bonding, each keyed by device name and address.
 */
using System;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Bluetooth.Events;

namespace MELTAZA.LANLEBEX.Bluetooth
{
    public interface IBluetoothAdapterService
    {
        event EventHandler<BluetoothStateChangedEventArgs> BluetoothStateChanged;

        bool IsEnabled { get; }

        Task<bool> EnableBluetooth();

        bool CanEnableBluetooth { get; }
        Task<bool> ShowBluetoothEnableDialog();

        bool CanDeleteBondingFromDevice(string name, string address);

        void ShowBluetoothBondingRemovalScreen(string name, string address);

        bool DeleteBonding(string name, string address);
    }
}
