namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// What one poll of the device found.
	/// </summary>
	public class DevicePollingValues
	{
		public int BatteryPercentage { get; set; }

		public BluetoothState ConnectionState { get; set; }

		public DeviceStateMessage DeviceStateMessage { get; set; }

		/// <summary>
		/// The device's current mode, -1 when it was not read.
		/// </summary>
		public int ModeIndex { get; set; } = -1;
	}
}
