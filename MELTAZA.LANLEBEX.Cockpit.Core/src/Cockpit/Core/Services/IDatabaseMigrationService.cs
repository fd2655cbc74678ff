using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Storage.Core;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// Carries the data of earlier app versions over into the app database.
	/// </summary>
	public interface IDatabaseMigrationService
	{
		/// <summary>
		/// Runs on the opened database with its tables created; throws when the data could not be
		/// carried over.
		/// </summary>
		Task MigrateAsync(IDatabaseService databaseService);
	}
}
