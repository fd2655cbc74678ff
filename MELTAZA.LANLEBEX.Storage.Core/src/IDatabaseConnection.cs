/*
 * Contract for opening, locating and deleting a named SQLite database file, with a replaceable
 * source for its encryption key.
 */
using System.Threading.Tasks;
using SQLite;

namespace MELTAZA.LANLEBEX.Storage.Core
{
    public interface IDatabaseConnection
    {
        bool DeleteDatabase(string databaseName);
        Task<SQLiteAsyncConnection> GetConnectionAsync(string databaseName);
        string GetDatabasePath(string databaseName);
        void SetEncryptionProvider(IDatabaseSecurityService securityService);
    }
}
