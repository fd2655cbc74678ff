/*
 * Defines an internal callback type that receives a sender and an Android BluetoothDevice.
 */
using Android.Bluetooth;

namespace MELTAZA.LANLEBEX.Bluetooth.Droid
{
    internal delegate void DeviceDiscoveredEventHandler(object sender, BluetoothDevice device);
}
