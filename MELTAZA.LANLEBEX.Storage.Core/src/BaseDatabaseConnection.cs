/*
 * Builds SQLite async connections for a named database. The file path comes from a derived class
 * through ComposePathInternal, and an optional security service supplies the encryption key.
 * GetConnectionAsync first obtains the key, generating one when the stored key is empty, then
 * passes the key and the path into the connection string. The security service can be given to the
 * constructor or replaced later with SetEncryptionProvider. DeleteDatabase resets the connection
 * pool before it removes the file.
 */
using System.IO;
using System.Security;
using System.Threading.Tasks;
using SQLite;

namespace MELTAZA.LANLEBEX.Storage.Core
{
    public abstract class BaseDatabaseConnection : IDatabaseConnection
    {
        private IDatabaseSecurityService databaseSecurityService;

        public BaseDatabaseConnection(IDatabaseSecurityService databaseSecurityService)
        {
            this.databaseSecurityService = databaseSecurityService;
        }

        public BaseDatabaseConnection()
        {
        }

        /// <summary>
        /// Maps a database name to its file path. Both GetConnectionAsync and DeleteDatabase reach
        /// it through GetDatabasePath.
        /// </summary>
        protected abstract string ComposePathInternal(string databaseName);

        public async Task<SQLiteAsyncConnection> GetConnectionAsync(string databaseName)
        {
            var encryption = await GetEncryptionKey();

            return new SQLiteAsyncConnection(new SQLiteConnectionString(GetDatabasePath(databaseName), true, encryption));
        }

        public bool DeleteDatabase(string databaseName)
        {
            // Resets the shared sqlite-net connection pool first, so pooled connections to the
            // file are dropped before it is deleted.
            SQLiteAsyncConnection.ResetPool();
            // Check if database exists.
            if (!File.Exists(GetDatabasePath(databaseName)))
            {
                // No file at the composed path means nothing is deleted and the result is false.
                return false;
            }

            File.Delete(GetDatabasePath(databaseName));

            return true;
        }

        public string GetDatabasePath(string databaseName)
        {
            return ComposePathInternal(databaseName);
        }

        public void SetEncryptionProvider(IDatabaseSecurityService securityService)
        {
            this.databaseSecurityService = securityService;
        }

        private async Task<string> GetEncryptionKey()
        {
            // Without a security service the key is an empty string.
            if (this.databaseSecurityService == null) return string.Empty;
            var encryptionKey = await databaseSecurityService.GetEncryptionKey();

            // A null or empty stored key triggers GenerateEncryptionKey, and its result is
            // returned without a second check.
            if (string.IsNullOrEmpty(encryptionKey))
            {
                // if the key is null or empty, we need to generate a new key
                encryptionKey = await databaseSecurityService.GenerateEncryptionKey();
            }

            return encryptionKey;
        }
    }
}
