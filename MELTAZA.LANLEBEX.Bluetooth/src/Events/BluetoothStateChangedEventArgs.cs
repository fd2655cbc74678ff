/*
 * Carries the adapter's new power state to BluetoothStateChanged handlers.
 */
using System;

namespace MELTAZA.LANLEBEX.Bluetooth.Events
{
    public class BluetoothStateChangedEventArgs : EventArgs
    {
        public BluetoothAdapterState NewState { get; }

        public BluetoothStateChangedEventArgs(BluetoothAdapterState newState)
        {
            NewState = newState;
        }
    }
}
