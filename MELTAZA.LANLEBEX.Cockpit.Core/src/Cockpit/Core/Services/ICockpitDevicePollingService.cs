using MELTAZA.LANLEBEX.Vienna.Core.Services;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// Polls the active device while the app is online with it. DeviceStateUpdated carries a
	/// <see cref="DevicePollingValues"/> after every poll and every change of the connection
	/// state, from a background thread; PollingTimedOut tells that the device did not answer.
	/// </summary>
	public interface ICockpitDevicePollingService : IDevicePollingService
	{
		/// <summary>
		/// -1 until the battery has been read.
		/// </summary>
		int BatteryPercentage { get; }

		BluetoothState ConnectionState { get; }

		DeviceStateMessage DeviceStateMessage { get; }
	}
}
