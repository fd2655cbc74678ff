/*
 * Listens for Android Bluetooth UUID broadcasts, keeps only those for the device in DeviceFilter,
 * and hands that device's UUIDs to the constructor-supplied callback as a list of strings.
 */
using System;
using System.Collections.Generic;
using Android.Bluetooth;
using Android.Content;
using Android.OS;

namespace MELTAZA.LANLEBEX.Bluetooth.Droid.Classic
{
[BroadcastReceiver(Enabled=true)]
public class BluetoothUuidReceiver : BroadcastReceiver
{
	readonly Action<List<string>> onUuidReceived;

	public BluetoothUuidReceiver()
	{
	}

	public BluetoothUuidReceiver(Action<List<string>> onUuidReceived) : this()
	{
		this.onUuidReceived = onUuidReceived;
	}
	
	public BluetoothDevice DeviceFilter { get; set; }
	
	public override void OnReceive(Context context, Intent intent)
	{
		if (BluetoothDevice.ActionUuid.Equals(intent.Action)) {
			IParcelable[] uuid = intent.GetParcelableArrayExtra(BluetoothDevice.ExtraUuid);
			BluetoothDevice device = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);
			// Matching is by address, so DeviceFilter must be set first; broadcasts for other
			// devices or without UUIDs are dropped.
			if (device != null && device.Address.Equals(DeviceFilter.Address) && uuid != null) {
				var uuids = new List<string>();
				for (int i=0; i < uuid.Length; i++) {
					// Each entry becomes its string form, kept in broadcast order.
					string uuidLocal = uuid[i].ToString();
					uuids.Add(uuidLocal);
				}
				
				onUuidReceived.Invoke(uuids);
			}
		}
	}
}
}
