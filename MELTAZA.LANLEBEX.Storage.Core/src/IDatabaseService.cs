/*
 * Contract for a single open SQLite database: open, close and delete it, manage tables by entity
 * type, and read and write rows. Writes and deletes report success as a bool instead of a row
 * count. The new() constraints match those of sqlite-net's generic table methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Storage.Core
{
    public interface IDatabaseService
    {
        Task<bool> DeleteDatabaseAsync(string databaseName);

        /// <summary>
        /// Must run before the other operations. In OBDatabaseService, most calls return false,
        /// null or an empty list until it has run.
        /// </summary>
        Task OpenDatabaseAsync(string databaseName);

        Task CloseDatabase();

        Task<bool> CreateTableAsync<T>() where T : new();

        Task<bool> DeleteAsync<T>(T entity) where T : new();

        Task<bool> DeleteAllAsync(IEnumerable items);

        Task<bool> DropTableAsync<T>() where T : new();

        Task<T> GetAsync<T>(object pk) where T : new();

        Task<T> GetAsync<T>(Expression<Func<T, bool>> predicate) where T : new();

        Task<List<T>> GetAllAsync<T>() where T : new();

        Task<List<T>> GetAllAsync<T>(Expression<Func<T, bool>> func) where T : new();

        Task<bool> InsertAsync(object item);

        Task<bool> InsertAllAsync(IEnumerable itemList);

        Task<bool> InsertOrReplaceAsync(object item);

        Task<bool> UpdateAsync(object item);

        Task<bool> UpdateAllAsync(IEnumerable items);

        Task<bool> TableExistsAsync<T>() where T : new();

        void SetEncryptionProvider(IDatabaseSecurityService securityService);

        Task<List<T>> QueryAsync<T>(string queryString, params object[] args) where T : new();
    }
}
