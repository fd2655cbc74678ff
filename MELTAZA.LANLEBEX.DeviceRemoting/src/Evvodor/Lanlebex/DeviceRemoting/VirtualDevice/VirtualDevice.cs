namespace Evvodor.Lanlebex.DeviceRemoting.VirtualDevice {
	/// <summary>
	///     Defines values for different connections states a device can be in.
	///     <br />
	///     Only Connected state means full communication.
	///     <br />
	///     Only Connected state means that each protocol level can has been initilized and is ready to serve.
	/// </summary>
	public enum DeviceConnectionState {
		/// <summary>
		/// Zero, so a default-initialized state reads as Disconnected.
		/// </summary>
		Disconnected = 0,
		Connecting = 1,
		Connected = 2,
		/// <summary>
		/// Timeout and WrongDevice are separate from Disconnected, so handlers can tell why a
		/// device is not connected.
		/// </summary>
		Timeout = 3,
		WrongDevice = 4,
		Disconnecting = 5
	}

	/// <summary>
	///     Delegate method for <c>VirtualDevice.ConnectionStateChanged</c>-event.
	/// </summary>
	/// <param name="sender">VirtualDevice sending this event.</param>
	/// <param name="state">Current connection-state.</param>
	public delegate void DeviceConnectionStateChangedEventHandler(VirtualDevice sender,
		DeviceConnectionState state);

	/// <summary>
	///     Enumerates the possible CheckAlive-methods for a VirtualDevice.
	/// </summary>
	public enum CheckAliveMethod {
		/// <summary>
		/// Order gives None the value zero, so an unset field means no alive checking.
		/// </summary>
		None, WhenNeeded, Continous
	}
}
