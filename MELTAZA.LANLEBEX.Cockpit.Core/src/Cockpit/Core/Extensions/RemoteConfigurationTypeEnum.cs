namespace MELTAZA.LANLEBEX.Cockpit.Core.Extensions
{
	/// <summary>
	/// Which text of a remote configuration entry a translation is for; the names follow the
	/// "type" values of the remote configuration translations ("preset_name", ...).
	/// </summary>
	public enum RemoteConfigurationTypeEnum
	{
		Value_preset_name,
		Value_slider_name,
		Value_slider_max,
		Value_slider_min
	}
}
