using System.Threading.Tasks;
using Android.App;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Cockpit.Services.Database;
using MELTAZA.LANLEBEX.Storage.Core;
using SQLite;

namespace MELTAZA.LANLEBEX.Cockpit.Droid.Legacy
{
    /// <summary>
    /// Carries the components of the app's earlier version, kept as LegacyComponent rows in its own
    /// database, over into the app database, then deletes that database. The first one becomes
    /// the selected device.
    /// </summary>
    public class DatabaseMigrationService : IDatabaseMigrationService
    {
        public const string LEGACY_DATABASE_NAME = "cockpit.db";

        private readonly Activity activity;

        public DatabaseMigrationService(Activity activity)
        {
            this.activity = activity;
        }

        public async Task MigrateAsync(IDatabaseService databaseService)
        {
            var legacyDatabase = activity.GetDatabasePath(LEGACY_DATABASE_NAME);
            if (!legacyDatabase.Exists())
            {
                return;
            }

            var connection = new SQLiteAsyncConnection(legacyDatabase.Path);
            var components = await connection.Table<LegacyComponent>().ToListAsync();
            await connection.CloseAsync();

            foreach (var component in components)
            {
                await databaseService.InsertOrReplaceAsync(new OBDevice
                {
                    Address = component.DeviceAddress,
                    Name = component.DeviceName,
                    CustomName = component.Name,
                    Token = component.Password,
                    IsSelected = component == components[0]
                });
            }
            legacyDatabase.Delete();
        }
    }
}
