/*
 * Supplies SQLite connections by database name and deletes a named database.
 */
using SQLite;

namespace MELTAZA.LANLEBEX.Storage
{
    public interface IDatabaseConnection
    {
        SQLiteAsyncConnection GetConnection(string databaseName);

        bool DeleteDatabase(string databaseName);
    }
}
