using System.Threading;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// The list of the device firmware and rulesets the app works with.
	/// </summary>
	public interface IDeviceCompatibilityService
	{
		Task DownloadDeviceCompatibilityListAsync(CancellationToken cancellationToken = default);

		Task<bool> IsDeviceCompatibleAsync(OBDevice device);
	}
}
