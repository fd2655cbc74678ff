using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Trace;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// The app's life cycle: App hands its start, sleep and resume to AppEnterModeStart,
	/// AppEnterModeSleeping and AppEnterModeResuming, which raise the events.
	/// </summary>
	public class CockpitAppLifeCycleService : AppLifeCycleService, ICockpitAppLifeCycleService
	{
		public CockpitAppLifeCycleService(ITrace trace)
			: base(trace)
		{
		}
	}
}
