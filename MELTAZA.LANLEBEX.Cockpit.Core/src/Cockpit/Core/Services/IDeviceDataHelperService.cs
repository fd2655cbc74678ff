using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Cockpit.Api.DeviceDataModels;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// Builds the record of the active device that the device data service uploads.
	/// </summary>
	public interface IDeviceDataHelperService
	{
		/// <summary>
		/// The active device's identity, versions, service date, battery, mode, error state,
		/// sliders and its last activity reading; null while the app is offline.
		/// </summary>
		Task<DeviceDataModel> CreateDeviceDataModelAsync();
	}
}
