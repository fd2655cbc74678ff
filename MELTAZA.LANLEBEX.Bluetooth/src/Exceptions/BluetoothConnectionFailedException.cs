/*
 * Exception with a fixed message for a failed Bluetooth connection attempt.
 */
using System;

namespace MELTAZA.LANLEBEX.Bluetooth.Exceptions
{
    public class BluetoothConnectionFailedException : Exception
    {
        public BluetoothConnectionFailedException()
            : base("Bluetooth connection failed exception")
        {
        }
    }
}
