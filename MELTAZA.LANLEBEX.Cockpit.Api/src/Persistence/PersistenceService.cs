using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Storage.Core;

namespace MELTAZA.LANLEBEX.Cockpit.Api.Persistence
{
    /// <summary>
    /// Keeps string values by key in the blob table of the app database (OBStorageService). It
    /// opens that database through its own database service, so it stays open whatever database
    /// the app's shared IDatabaseService has open.
    /// </summary>
    public class PersistenceService : IPersistenceService
    {
        private readonly IStorageService storageService;

        public PersistenceService(IDatabaseConnection databaseConnection)
        {
            storageService = new OBStorageService(new OBDatabaseService(databaseConnection));
        }

        public async Task InitializeAsync()
        {
            await storageService.Initialize();
        }

        /// <summary>
        /// Null for a key never saved.
        /// </summary>
        public Task<string> LoadAsync(string key)
        {
            return storageService.ReadFromBlobstorageAsync<string>(key);
        }

        /// <summary>
        /// The blob column takes no null, so saving null (as Logout does) removes the key.
        /// </summary>
        public async Task SaveAsync(string key, string value)
        {
            if (value == null)
            {
                await storageService.DeleteFromBlobstorageAsync(key);
                return;
            }
            await storageService.WriteToBlobstorageAsync(key, value);
        }
    }
}
