/*
 * Exception with a fixed message for a failed Bluetooth bonding attempt.
 */
using System;

namespace MELTAZA.LANLEBEX.Bluetooth.Exceptions
{
    public class BluetoothBondingFailedException : Exception
    {
        public BluetoothBondingFailedException()
            : base("Bluetooth bonding failed exception")
        {
        }
    }
}
