namespace MELTAZA.LANLEBEX.Cockpit.Core.Entities
{
	/// <summary>
	/// Mode indices with a fixed meaning on devices with a hydraulic pump; the app compares the
	/// device's current mode index with them.
	/// </summary>
	public enum ObPumpMode
	{
		ModeMaxAdapt = 5
	}
}
