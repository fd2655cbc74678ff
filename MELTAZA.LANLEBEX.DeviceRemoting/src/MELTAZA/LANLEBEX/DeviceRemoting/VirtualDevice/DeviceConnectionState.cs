namespace MELTAZA.LANLEBEX.DeviceRemoting.VirtualDevice
{
    #region Enums
    /// <summary>
	/// Different states of the device connection
	/// </summary>
    public enum DeviceConnectionState
    {
        /// <summary>
        /// device is disconnected
        /// </summary>
        Disconnected,
        /// <summary>
        /// device is connecting
        /// </summary>
        Connecting,
        /// <summary>
        /// device is connected
        /// </summary>
        Connected,
        /// <summary>
        /// device doesn't respond
        /// </summary>
        Timeout,
        /// <summary>
        /// wrong object was returned by connection
        /// </summary>
        WrongDevice,
        /// <summary>
        /// device is disconnecting
        /// </summary>
        Disconnecting,
        /// <summary>
        /// the link ended: another name of Disconnected
        /// </summary>
        Unconnected = Disconnected,
        /// <summary>
        /// device isn't connected: another name of Disconnected
        /// </summary>
        DeviceNotConnected = Disconnected,
        /// <summary>
        /// connection failed because the device stopped responding: another name of Timeout
        /// </summary>
        DeviceConnectionError = Timeout,
    }
    #endregion
}
