using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// Keeps secret values, such as the database key, encrypted by the platform.
	/// </summary>
	public interface IEncryptionService
	{
		/// <summary>
		/// The value kept under the key, null if none is.
		/// </summary>
		Task<string> GetAsync(string key);

		Task SetAsync(string key, string value);
	}
}
