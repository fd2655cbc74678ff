/*
 * Provides app-level storage on top of IDatabaseService. A blob table of BlobStorageEntity rows
 * holds strings as-is and other values as JSON, while generic entity reads and writes first check
 * whether the table or row exists. Initialize opens DatabaseName, creates the blob table and
 * clears the session cache, and must come before the other calls. ClearSessionCacheAsync removes
 * session-lifetime blobs and runs the registered cleanup callbacks. It runs on every Initialize,
 * and so on every RecreateDatabaseAsync.
 */
using MELTAZA.LANLEBEX.Storage.Core.Entities;
using MELTAZA.LANLEBEX.Storage.Core.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Storage.Core
{
    public class OBStorageService : IStorageService
    {
        public const string DEFAULT_DATABASE_NAME = "on_app_database";

        #region Fields

        /// <summary>
        /// Callbacks registered through AddCleanupTask. Each one is invoked on every
        /// ClearSessionCacheAsync, and this class only ever adds to the list.
        /// </summary>
        private readonly List<Func<Task>> cleanups = new List<Func<Task>>();

        #endregion Fields

        #region Properties

        /// <summary>
        /// Set this before Initialize or RecreateDatabaseAsync to use another file; both read it at
        /// call time.
        /// </summary>
        public string DatabaseName { get; set; } = DEFAULT_DATABASE_NAME;

        public IDatabaseService Database { get; }

        #endregion Properties

        public OBStorageService(IDatabaseService databaseService)
        {
            Database = databaseService;
        }

        public void AddCleanupTask(Func<Task> cleanup)
        {
            cleanups.Add(cleanup);
        }

        public async Task<bool> BlobstorageContainsKeyAsync(string key)
        {
            // Predicate lookup on Key, the same column that ReadFromBlobstorageAsync finds by
            // primary key.
            return await Database.GetAsync<BlobStorageEntity>(e => e.Key == key) != null;
        }

        public async Task<bool> DatabaseContainsAsync<T>(Expression<Func<T, bool>> predicate) where T : new()
        {
            return await ReadFromDatabaseAsync(predicate) != null;
        }

        public async Task<bool> DatabaseContainsAsync<T>(T entity) where T : new()
        {
            // A missing table gives false before any lookup is made.
            if (!await Database.TableExistsAsync<T>())
            {
                return false;
            }

            // Looks the row up by the value of the entity's [PrimaryKey] property; a type with no
            // such property passes null as the key.
            return await Database.GetAsync<T>(entity.GetPrimaryKey()) != null;
        }

        public async Task<bool> DeleteFromBlobstorageAsync(string key)
        {
            var entity = await Database.GetAsync<BlobStorageEntity>(e => e.Key == key);

            if (entity == null)
            {
                return false;
            }

            // The result of DeleteAsync is not checked; true means only that a matching row was
            // found first.
            await Database.DeleteAsync(entity);
            return true;
        }

        public async Task<bool> DeleteFromDatabaseAsync<T>(T entity) where T : new()
        {
            // Uses the same table and primary-key check as DatabaseContainsAsync, so a missing
            // table or row gives false.
            if (!await DatabaseContainsAsync(entity))
            {
                return false;
            }

            await Database.DeleteAsync(entity);
            return true;
        }

        public async Task<T> ReadFromBlobstorageAsync<T>(string key)
        {
            var entity = await Database.GetAsync<BlobStorageEntity>((object)key);

            if (entity == null)
            {
                return default(T);
            }

            // Strings are stored raw rather than JSON-encoded, so writing "abc" stores abc, and it
            // comes back without deserializing. ChangeType satisfies the generic return type.
            if (typeof(T) == typeof(string))
            {
                return (T)Convert.ChangeType(entity.Blob, typeof(T));
            }

            // Every other T was written as JSON by WriteToBlobstorageAsync and is read back with
            // Newtonsoft.Json.
            return JsonConvert.DeserializeObject<T>(entity.Blob);
        }

        public async Task<T> ReadFromDatabaseAsync<T>(Expression<Func<T, bool>> predicate) where T : new()
        {
            if (await Database.TableExistsAsync<T>())
            {
                return await Database.GetAsync(predicate);
            }
            else
            {
                // A missing table yields default, the same result as a missing row.
                return default(T);
            }
        }

        public async Task<IEnumerable<T>> ReadAllFromDatabaseAsync<T>(Expression<Func<T, bool>> predicate)
            where T : new()
        {
            if (await Database.TableExistsAsync<T>())
            {
                return await Database.GetAllAsync(predicate);
            }
            else
            {
                // Null rather than an empty list when the table is missing; an existing but empty
                // table gives an empty list.
                return null;
            }
        }

        public async Task<IEnumerable<T>> ReadAllFromDatabaseAsync<T>() where T : new()
        {
            if (await Database.TableExistsAsync<T>())
            {
                return await Database.GetAllAsync<T>();
            }
            else
            {
                // Same rule as the filtered overload: null for a missing table.
                return null;
            }
        }

        public async Task WriteToBlobstorageAsync<T>(string key, T obj, bool hasSessionLifetime = false)
        {
            BlobStorageEntity blob = new BlobStorageEntity { Key = key, HasSessionLifetime = hasSessionLifetime };
            // A string is stored unchanged, so a null string leaves Blob null, which the NotNull
            // column rejects on write.
            if (typeof(T) == typeof(string))
            {
                blob.Blob = obj as string;
            }
            else
            {
                blob.Blob = JsonConvert.SerializeObject(obj);
            }

            // Manual upsert: look up the key, then update or insert, so writing an existing key
            // replaces both its value and its session flag.
            if (await Database.GetAsync<BlobStorageEntity>((object)key) != null)
            {
                await Database.UpdateAsync(blob);
            }
            else
            {
                await Database.InsertAsync(blob);
            }
        }

        public async Task WriteToDatabaseAsync<T>(T entity) where T : new()
        {
            // A missing table or a missing row leads to CreateTableAsync and then an insert.
            // CreateTableAsync is called even when only the row is missing, and its result is
            // ignored.
            if (!await DatabaseContainsAsync(entity))
            {
                await Database.CreateTableAsync<T>();
                await Database.InsertAsync(entity);
            }
            else
            {
                // An existing row is updated in place, matched by primary key.
                await Database.UpdateAsync(entity);
            }
        }

        public async Task RecreateDatabaseAsync()
        {
            // Deletes the file, closing the connection first, then reopens and rebuilds through
            // Initialize, which also runs the cleanup callbacks.
            await Database.DeleteDatabaseAsync(DatabaseName);
            await Initialize();
        }

        public async Task ClearSessionCacheAsync()
        {
            // Selects only blobs flagged with a session lifetime; persistent blobs stay.
            var sessionBlobs = await Database.GetAllAsync<BlobStorageEntity>(e => e.HasSessionLifetime == true);
            // Deleted in one locked batch; an empty list deletes nothing.
            await Database.DeleteAllAsync(sessionBlobs);

            // Waits until all cleanup tasks finish; one that throws surfaces as its own
            // exception.
            await Task.WhenAll(cleanups.Select(c => c.Invoke()).ToArray());
        }

        public async Task<bool> Initialize()
        {
            await Database.OpenDatabaseAsync(DatabaseName);
            // False when the blob table already existed, because CreateTableAsync reports only
            // fresh creation; opening and clearing still happen.
            var success = await Database.CreateTableAsync<BlobStorageEntity>();
            // Removes session blobs left over from an earlier run and invokes every registered
            // cleanup callback.
            await ClearSessionCacheAsync();
            return success;
        }
    }
}
