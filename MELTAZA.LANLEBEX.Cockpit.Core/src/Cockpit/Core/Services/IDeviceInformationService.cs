namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// What the platform tells about the installed app.
	/// </summary>
	public interface IDeviceInformationService
	{
		/// <summary>
		/// The app's version, e.g. "1.0".
		/// </summary>
		string Version { get; }
	}
}
