namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// The warning the info bar shows for the active device; NoWarning hides it.
	/// </summary>
	public enum DeviceStateMessage
	{
		NoWarning,
		Error,
		WarningErrorState,
		ServiceDue,
		ServiceDueV2,
		ServicePrewarning,
		Charging,
		BatteryCritical,
		BatteryWarning,
		OverheatedImminent,
		OverheatedLegShutDown,
		OverheatedFlexServiceRequired
	}
}
