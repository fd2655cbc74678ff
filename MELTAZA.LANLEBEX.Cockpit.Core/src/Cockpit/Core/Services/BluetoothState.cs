namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// The state of the link to the active device, as the status bar shows it: Authorized is
	/// connected, FoundDevices (the link is being opened) and Authorizing show the spinner.
	/// </summary>
	public enum BluetoothState
	{
		Disconnected,
		FoundDevices,
		Connected,
		Authorizing,
		Authorized
	}
}
