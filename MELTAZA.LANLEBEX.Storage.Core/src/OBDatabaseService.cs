/*
 * Wraps one SQLiteAsyncConnection obtained from the connection provider and forwards typed calls
 * to it, turning row counts and table results into booleans. The connection field is the shared
 * state: OpenDatabaseAsync sets it and CloseDatabase clears it. While it is null, most operations
 * return false, default or an empty list instead of throwing. TableExistsAsync, QueryAsync and
 * CloseDatabase have no such guard and need an open connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;

namespace MELTAZA.LANLEBEX.Storage.Core
{
    public class OBDatabaseService : IDatabaseService
    {
        private readonly IDatabaseConnection dbProvider;

        /// <summary>
        /// Null until OpenDatabaseAsync runs and again after CloseDatabase; every null check below
        /// reads this field.
        /// </summary>
        private SQLiteAsyncConnection connection;

        public OBDatabaseService(IDatabaseConnection provider)
        {
            this.dbProvider = provider;
        }

        public void SetEncryptionProvider(IDatabaseSecurityService securityService)
        {
            dbProvider.SetEncryptionProvider(securityService);
        }

        public async Task<bool> DeleteDatabaseAsync(string databaseName)
        {
            // Closes any open connection before the provider resets the pool and removes the file.
            if (connection != null)
            {
                await connection.CloseAsync();
            }

            return dbProvider.DeleteDatabase(databaseName);
        }

        public async Task OpenDatabaseAsync(string dbName)
        {
            // The provider builds the connection from the composed path and the encryption key.
            connection = await dbProvider.GetConnectionAsync(dbName);
        }

        public async Task CloseDatabase()
        {
            // Requires an open connection. Afterwards the null field makes the guarded methods
            // return their empty results.
            await connection.CloseAsync();
            connection = null;
        }

        public async Task<bool> CreateTableAsync<T>() where T : new()
        {
            if (connection == null)
            {
                return false;
            }

            // True only when the table was newly created. An existing table yields
            // CreateTableResult.Migrated and so false, even though the call succeeded.
            return await connection.CreateTableAsync<T>() == CreateTableResult.Created;
        }

        public async Task<bool> DeleteAsync<T>(T entity) where T : new()
        {
            if (connection == null)
            {
                return false;
            }

            // sqlite-net deletes by the entity's primary key; the result is true when at least one
            // row was removed.
            return await connection.DeleteAsync(entity) > 0;
        }

        public Task<bool> DeleteAllAsync(IEnumerable items)
        {
            if (connection == null)
            {
                return Task.FromResult(false);
            }

            if (items == null)
            {
                return Task.FromResult(false);
            }

            // Runs on a worker task and holds the connection lock for the whole batch, deleting
            // items one by one on the synchronous connection. The counts are summed, so if three
            // items are passed and only one exists, the sum is 1, which is above 0, and the result
            // is true.
            return Task.Factory.StartNew(() =>
            {
                SQLiteConnectionWithLock sqlConnection = connection.GetConnection();
                using (sqlConnection.Lock())
                {
                    return items.Cast<object>().Sum(objectToDelete => sqlConnection.Delete(objectToDelete)) > 0;
                }
            });
        }

        public async Task<bool> DropTableAsync<T>() where T : new()
        {
            if (connection == null)
            {
                return false;
            }

            // Success here is a returned count of zero, unlike the inserts and deletes, which need
            // a count above zero.
            return await connection.DropTableAsync<T>() == 0;
        }

        public async Task<T> GetAsync<T>(object pk) where T : new()
        {
            if (connection == null)
            {
                return default(T);
            }

            // Looks up by primary key; sqlite-net gives null when no row matches.
            return await connection.FindAsync<T>(pk);
        }

        public async Task<T> GetAsync<T>(Expression<Func<T, bool>> predicate) where T : new()
        {
            if (connection == null)
            {
                return default(T);
            }

            // Returns the first row matching the predicate, or null.
            return await connection.FindAsync(predicate);
        }

        public async Task<List<T>> GetAllAsync<T>() where T : new()
        {
            if (connection == null)
            {
                // An empty list rather than null, so callers can enumerate without a null check.
                return new List<T>();
            }

            return await connection.Table<T>().ToListAsync();
        }

        public async Task<List<T>> GetAllAsync<T>(Expression<Func<T, bool>> func) where T : new()
        {
            if (connection == null)
            {
                return new List<T>();
            }

            // sqlite-net translates the predicate to SQL, so it may only use expressions that
            // library can translate.
            return await connection.Table<T>().Where(func).ToListAsync();
        }

        public async Task<bool> InsertAsync(object item)
        {
            if (connection == null)
            {
                return false;
            }

            return await connection.InsertAsync(item) > 0;
        }

        public async Task<bool> InsertAllAsync(IEnumerable itemList)
        {
            if (connection == null)
            {
                return false;
            }

            return await connection.InsertAllAsync(itemList) > 0;
        }

        public async Task<bool> InsertOrReplaceAsync(object item)
        {
            if (connection == null)
            {
                return false;
            }

            // Inserts the row or overwrites it by primary key; the result is true when a row was
            // written.
            return await connection.InsertOrReplaceAsync(item) > 0;
        }

        public async Task<bool> UpdateAsync(object item)
        {
            if (connection == null)
            {
                return false;
            }

            // Unlike the other writes, success needs exactly one changed row: an item whose key
            // matches no row gives 0 and false.
            return await connection.UpdateAsync(item) == 1;
        }

        public async Task<bool> UpdateAllAsync(IEnumerable items)
        {
            if (connection == null)
            {
                return false;
            }

            // True when the total across all items is above zero, so one updated row out of many
            // still counts as success.
            return await connection.UpdateAllAsync(items) > 0;
        }

        public async Task<bool> TableExistsAsync<T>() where T : new()
        {
            try
            {
                // Probes the table with a COUNT query. Any exception, including a missing table or
                // a null connection, is read as the table not existing.
                await connection.Table<T>().CountAsync();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public Task<List<T>> QueryAsync<T>(string queryString, params object[] args) where T : new()
        {
            // Passes raw SQL and its arguments straight through; an open connection is needed, as
            // there is no null check here.
            return connection.QueryAsync<T>(queryString, args);
        }
    }
}
