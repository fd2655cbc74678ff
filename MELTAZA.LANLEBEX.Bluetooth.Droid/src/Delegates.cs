/*
 * Delegate signatures for Bluetooth events: adapter state changes, a device's bond moving from old
 * to new state, and bonding changes.
 */
using Android.Bluetooth;

namespace MELTAZA.LANLEBEX.Bluetooth.Droid
{
	public delegate void BlueoothAdapterStateChangedEventHandler (object sender, State state);
	
	public delegate void DeviceBondStateChangedEventHandler (object sender, BluetoothDevice device, Bond oldState, Bond newState);
	
	public delegate void DeviceBondingChangedEventHandler (object sender, BluetoothDevice device);
}
