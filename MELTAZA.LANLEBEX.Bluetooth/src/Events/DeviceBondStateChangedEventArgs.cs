/*
 * Carries a device's bond transition with both previous and new state, so handlers can tell, for
 * example, Bonding to Bonded apart from Bonded to None.
 */
using System;

namespace MELTAZA.LANLEBEX.Bluetooth.Events
{
    public class DeviceBondStateChangedEventArgs : EventArgs
    {
        public IBluetoothDataSource Device { get; }
        public BluetoothBondState OldState { get; }
        public BluetoothBondState NewState { get; }

        public DeviceBondStateChangedEventArgs(IBluetoothDataSource device, BluetoothBondState oldState,
            BluetoothBondState newState)
        {
            Device = device;
            OldState = oldState;
            NewState = newState;
        }
    }
}
