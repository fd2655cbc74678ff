namespace MELTAZA.LANLEBEX.DeviceRemoting.VirtualDevice
{
    /// <summary>
	/// Delegate for the device connection state changed event
	/// </summary>
	/// <param name="sender">device, whose state has changed</param>
	/// <param name="state">new state of the device</param>
	public delegate void DeviceConnectionStateChangedEventHandler(VirtualDevice sender, DeviceConnectionState state);

    #region Enum for Send Alive Method
    /// <summary>
    /// Methods which can be used to check, if the device still exists
    /// </summary>
    public enum CheckAliveMethod
    {
        /// <summary>
        /// device will not be checked
        /// </summary>
        None,
        /// <summary>
        /// device will be checked only when there's not other communication with the device
        /// </summary>
        WhenNeeded,
        /// <summary>
        /// device will be continously checked
        /// </summary>
        Continous,
    }
    #endregion
}
