namespace MELTAZA.LANLEBEX.Pnp
{
	/// <summary>
	/// Error for messages from Master to Slave PnP
	/// </summary>
	public enum PnpError
	{
		/// <summary>
		/// no Error
		/// </summary>
		None = 0,
		/// <summary>
		/// Device is to new for the Datamodel / control box requires update
		/// </summary>
		DeviceToNew = 1
	}
}
