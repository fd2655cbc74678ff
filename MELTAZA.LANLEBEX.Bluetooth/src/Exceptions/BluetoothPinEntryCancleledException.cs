/*
 * Exception with a fixed message for a cancelled pin code entry dialog.
 */
using System;

namespace MELTAZA.LANLEBEX.Bluetooth.Exceptions
{
    public class BluetoothPinEntryCancleledException : Exception
    {
        public BluetoothPinEntryCancleledException()
            : base("The user canceled the pin code entry dialog")
        {
        }
    }
}
