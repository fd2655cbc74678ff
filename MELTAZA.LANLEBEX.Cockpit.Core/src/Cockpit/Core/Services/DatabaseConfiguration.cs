using System;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.Cockpit.Core.Exceptions;
using MELTAZA.LANLEBEX.Storage.Core;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// Opens the app database on the app's database service, creates its tables (or adds the
	/// columns an older database lacks) and carries the data of earlier app versions over. Every
	/// service that uses the app database relies on this having run.
	/// </summary>
	public class DatabaseConfiguration
	{
		public const string DATABASE_NAME = "cockpit_app_database";

		private readonly IDatabaseService databaseService;
		private readonly IDatabaseMigrationService databaseMigrationService;

		public DatabaseConfiguration(IDatabaseService databaseService, IDatabaseMigrationService databaseMigrationService)
		{
			this.databaseService = databaseService;
			this.databaseMigrationService = databaseMigrationService;
		}

		/// <summary>
		/// Throws <see cref="SqlMigrationException"/> when the migration fails; the database is
		/// open and its tables exist then.
		/// </summary>
		public async Task ConfigureDatabase()
		{
			await databaseService.OpenDatabaseAsync(DATABASE_NAME);
			await databaseService.CreateTableAsync<OBDevice>();
			await databaseService.CreateTableAsync<AppSettings>();
			await databaseService.CreateTableAsync<ActivityLog>();

			try
			{
				await databaseMigrationService.MigrateAsync(databaseService);
			}
			catch (Exception e)
			{
				throw new SqlMigrationException("The data of an earlier app version could not be carried over.", e);
			}
		}
	}
}
