/*
 * Keeps a catalogue of named databases in a separate configuration database and runs table and row
 * operations against one open database. CreateDatabaseAsync adds a catalogue row, OpenDatabase
 * loads that row and fetches a connection for the name, and every later generic call goes through
 * that stored connection. OpenDatabase must therefore run before any table or row method. Most
 * calls pass straight to the sqlite-net async connection; DeleteAllAsync instead loops over the
 * items under the connection lock.
 */
using SQLite;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Storage.Services
{
    public class OBDatabaseService : IDatabaseService
    {
        /// <summary>
        /// Name of the database that holds the DatabaseConfiguration rows, fetched through the same
        /// connection provider as user databases.
        /// </summary>
        const string ConfigurationTable = "Configuration";

        private readonly IDatabaseConnection dbConnection;
        /// <summary>
        /// Set only by OpenDatabase and used by every table and row method.
        /// </summary>
        private SQLiteAsyncConnection openDatabase;
        private DatabaseConfiguration openDatabaseConfig;

        public OBDatabaseService(IDatabaseConnection connection)
        {
            dbConnection = connection;
        }

        #region DatabaseConfiguration
        /// <summary>
        /// Records the name and version in the catalogue only; a connection for the named database
        /// is first requested in OpenDatabase.
        /// </summary>
        public async Task<bool> CreateDatabaseAsync(string databaseName, int version)
        {
            var configDb = dbConnection.GetConnection(ConfigurationTable);
            // Creating the table first lets the lookup run on first use, when the configuration
            // database is still empty.
            await configDb.CreateTableAsync<DatabaseConfiguration>();
            var existing = await configDb.FindAsync<DatabaseConfiguration>(db => db.TableName.Equals(databaseName));
            // A name already in the catalogue returns false and inserts nothing.
            if (existing != null)
                return false;

            var config = new DatabaseConfiguration
            {
                TableName = databaseName,
                Created = DateTime.Now,
                Version = version
            };

            int updated = await configDb.InsertAsync(config);
            // InsertAsync reports rows added, so only a count of exactly 1 counts as success.
            return updated == 1;
        }

        public Task<bool> DeleteDatabaseAsync(string databaseName)
        {
            // The provider's delete is synchronous, so it runs on the thread pool to give an
            // awaitable result.
            return Task.Run<bool>(() =>
            {
                return dbConnection.DeleteDatabase(databaseName);
            });
        }

        public async Task<List<DatabaseConfiguration>> GetConfigurationsAsync()
        {
            var configDb = dbConnection.GetConnection(ConfigurationTable);

            await configDb.CreateTableAsync<DatabaseConfiguration>();
            var table = configDb.Table<DatabaseConfiguration>();
            // An empty catalogue yields null rather than an empty list, so callers must check for
            // null.
            if (table == null || await table.CountAsync() == 0)
            {
                return null;
            }
            return await table.ToListAsync();
        }
        #endregion

        #region Database Operations

        public DatabaseConfiguration CurrentDatabase
        {
            get
            {
                return this.openDatabaseConfig;
            }
        }

        public async Task<DatabaseConfiguration> OpenDatabase(string dbName)
        {
            var configDb = dbConnection.GetConnection(ConfigurationTable);
            // GetAsync throws when no row matches, so opening an unregistered name fails before
            // any connection is stored.
            this.openDatabaseConfig = await configDb.GetAsync<DatabaseConfiguration>(id => id.TableName.Equals(dbName));
            openDatabase = dbConnection.GetConnection(dbName);

            return this.openDatabaseConfig;
        }

        public void CloseDatabase()
        {
            // Clears the record returned by CurrentDatabase.
            this.openDatabaseConfig = null;
        }

        /// <summary>
        /// Make sure to wrap calls to async methods that return bool with await
        /// </summary>
        /// <typeparam name="T">Class to create table for.</typeparam>
        /// <returns>True when completed.</returns>
        public async Task<bool> CreateTableAsync<T>() where T : new()
        {
            //We don't need the result from creating a table(Should only ever be created once.)
            var res = await openDatabase.CreateTableAsync<T>(CreateFlags.AutoIncPK);
            // Returns true whenever the create call finishes, whatever count it reports.
            return true;
        }

        public Task<int> DeleteAsync(object item)
        {
            return openDatabase.DeleteAsync(item);
        }

        public Task<int> DeleteAllAsync(IEnumerable items)
        {
            if (items == null)
                throw new ArgumentNullException("items");

            // The items are enumerated inside the background task, so a lazily built sequence is
            // evaluated on that thread.
            return Task.Factory.StartNew<int>(() =>
            {
                //get our connection and lock it.
                var connection = openDatabase.GetConnection();
                // Holding the lock for the whole loop keeps other calls on the same connection
                // from interleaving with the deletes.
                using (connection.Lock())
                {
                    int toReturn = 0;

                    //delete the items as required.
                    foreach (object item in items)
                    {
                        // Delete returns the rows removed by primary key; for example, three items
                        // with one already gone sum to 2.
                        toReturn += connection.Delete(item);
                    }

                    //return how many were deleted.
                    return toReturn;
                }
            });
        }

        public Task<int> DropTableAsync<T>() where T : new()
        {
            return openDatabase.DropTableAsync<T>();
        }

        public Task<T> GetAsync<T>(object pk) where T : new()
        {
            return openDatabase.FindAsync<T>(pk);
        }

        public Task<T> GetAsync<T>(Expression<Func<T, bool>> predicate) where T : new()
        {
            return openDatabase.FindAsync<T>(predicate);
        }

        public async Task<List<T>> GetAllAsync<T>() where T : new()
        {
            var query = openDatabase.Table<T>();
            var list = await query.ToListAsync();
            return list;
        }

        public async Task<List<T>> GetAllAsync<T>(Expression<Func<T, bool>> func) where T : new()
        {
            // The expression is applied as a query filter, so only matching rows are read.
            var query = openDatabase.Table<T>().Where(func);
            var list = await query.ToListAsync();
            return list;
        }

        public Task<int> InsertAsync(object item)
        {
            return openDatabase.InsertAsync(item);
        }

        public Task<int> InsertAllAsync(IEnumerable itemList)
        {
            return openDatabase.InsertAllAsync(itemList);
        }

        public Task<int> InsertOrReplaceAsync(object item)
        {
            return openDatabase.InsertOrReplaceAsync(item);
        }

        public async Task<bool> UpdateAsync(object item)
        {
            // An item whose key matches no row updates 0 rows and gives false.
            return await openDatabase.UpdateAsync(item) == 1;
        }

        public Task<int> UpdateAllAsync(IEnumerable items)
        {
            return openDatabase.UpdateAllAsync(items);
        }
        #endregion
    }
}
