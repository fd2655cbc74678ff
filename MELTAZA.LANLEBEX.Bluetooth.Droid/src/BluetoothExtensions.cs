/*
 * Converts Android's adapter-state and bond-state enums into the library's own enums. Any value
 * outside the known members falls back to Unknown.
 */
using Android.Bluetooth;

namespace MELTAZA.LANLEBEX.Bluetooth.Droid
{
    internal static class BluetoothExtensions
    {
        /// <summary>
        /// Both transitional states count as off. TurningOn reports PoweredOff until the On
        /// broadcast arrives, and TurningOff already reports PoweredOff.
        /// </summary>
        internal static BluetoothAdapterState ToBluetoothAdapterState(this State state)
        {
            switch (state)
            {
                case State.On:
                    return BluetoothAdapterState.PoweredOn;
                case State.TurningOff:
                    return BluetoothAdapterState.PoweredOff;
                case State.TurningOn:
                    return BluetoothAdapterState.PoweredOff;
                case State.Off:
                    return BluetoothAdapterState.PoweredOff;
                default:
                    return BluetoothAdapterState.Unknown;
            }
        }

        /// <summary>
        /// The -1 default used by the receiver for a missing extra lands in the default branch and
        /// yields Unknown.
        /// </summary>
        internal static BluetoothBondState ToBluetoothBondState(this Bond bond)
        {
            switch (bond)
            {
                case Bond.Bonded:
                    return BluetoothBondState.Bonded;
                case Bond.Bonding:
                    return BluetoothBondState.Bonding;
                case Bond.None:
                    return BluetoothBondState.None;
                default:
                    return BluetoothBondState.Unknown;
            }
        }
    }
}
