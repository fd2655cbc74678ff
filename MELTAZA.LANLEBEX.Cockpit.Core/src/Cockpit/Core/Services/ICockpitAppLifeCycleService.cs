using MELTAZA.LANLEBEX.Core.Services;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// The app's start, sleep and resume, raised on the main thread as the app enters them.
	/// </summary>
	public interface ICockpitAppLifeCycleService : IAppLifeCycleService
	{
	}
}
