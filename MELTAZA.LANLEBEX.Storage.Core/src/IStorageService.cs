/*
 * Higher-level storage contract over IDatabaseService. It offers a key-value blob store whose
 * entries can be marked session-only, typed entity reads and writes that check the table first,
 * and cleanup callbacks that run when the session cache is cleared. Initialize opens the database
 * and must run before the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Storage.Core
{
    public interface IStorageService
    {
        IDatabaseService Database { get; }

        void AddCleanupTask(Func<Task> cleanup);

        Task<bool> BlobstorageContainsKeyAsync(string key);

        Task ClearSessionCacheAsync();

        Task<bool> DatabaseContainsAsync<T>(Expression<Func<T, bool>> predicate) where T : new();

        Task<bool> DatabaseContainsAsync<T>(T entity) where T : new();

        Task<bool> DeleteFromBlobstorageAsync(string key);

        Task<bool> DeleteFromDatabaseAsync<T>(T entity) where T : new();

        Task<bool> Initialize();

        Task<T> ReadFromBlobstorageAsync<T>(string key);

        Task<T> ReadFromDatabaseAsync<T>(Expression<Func<T, bool>> predicate) where T : new();

        Task<IEnumerable<T>> ReadAllFromDatabaseAsync<T>(Expression<Func<T, bool>> predicate) where T : new();

        Task<IEnumerable<T>> ReadAllFromDatabaseAsync<T>() where T : new();

        Task RecreateDatabaseAsync();

        /// <summary>
        /// hasSessionLifetime marks the entry for removal by ClearSessionCacheAsync.
        /// </summary>
        Task WriteToBlobstorageAsync<T>(string key, T obj, bool hasSessionLifetime = false);

        Task WriteToDatabaseAsync<T>(T entity) where T : new();
    }
}
