namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// Information about the app's build.
	/// </summary>
	public interface IBuildInformationService
	{
	}
}
