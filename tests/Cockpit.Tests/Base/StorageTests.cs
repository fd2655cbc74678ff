/*
 * Exercises OBDatabaseService and OBStorageService on a real SQLite file. Each test instance gets
 * its own temporary folder, TempFolderConnection roots database paths there, and every test opens
 * a fresh database through NewDatabase. The tests cover table handling and row operations,
 * key-value blob storage, and how Initialize treats entries from an earlier session on the same
 * file.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Storage.Core;
using SQLite;
using Xunit;

namespace Cockpit.Tests.Base
{
    /// <summary>
    /// MELTAZA.LANLEBEX.Storage.Core's database and storage services on a real SQLite file in a temporary folder.
    /// </summary>
    public class StorageTests : IDisposable
    {
        /// <summary>
        /// A 32-digit GUID name gives each test its own folder; xUnit builds a new instance per
        /// test, and Dispose deletes the folder recursively.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public class Item
        {
            /// <summary>
            /// sqlite-net fills Id on insert, which the tests rely on when they read item.Id back.
            /// </summary>
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }

            public string Name { get; set; }
        }

        private class TempFolderConnection : BaseDatabaseConnection
        {
            private readonly string folder;

            public TempFolderConnection(string folder)
            {
                this.folder = folder;
            }

            /// <summary>
            /// The name is used as given, so "test.db" lands directly in the folder as that file.
            /// </summary>
            protected override string ComposePathInternal(string databaseName) => Path.Combine(folder, databaseName);
        }

        private OBDatabaseService NewDatabase() => new OBDatabaseService(new TempFolderConnection(folder));

        // The connections stay in SQLite's pool: closing them all would cut short the queries
        // that apps an earlier test left still make.
        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public async Task DatabaseCreatesInsertsQueriesUpdatesAndDeletes()
        {
            OBDatabaseService db = NewDatabase();
            await db.OpenDatabaseAsync("test.db");
            // TableExistsAsync is false before CreateTableAsync, so the database starts without
            // the table.
            Assert.False(await db.TableExistsAsync<Item>());
            Assert.True(await db.CreateTableAsync<Item>());
            Assert.True(await db.TableExistsAsync<Item>());

            var item = new Item { Name = "a" };
            Assert.True(await db.InsertAsync(item));
            Assert.True(await db.InsertAsync(new Item { Name = "b" }));
            Assert.Equal("a", (await db.GetAsync<Item>(item.Id)).Name);
            Assert.Single(await db.GetAllAsync<Item>(i => i.Name == "b"));
            Assert.Single(await db.QueryAsync<Item>("select * from Item where Name = ?", "a"));

            item.Name = "c";
            Assert.True(await db.UpdateAsync(item));
            Assert.Equal("c", (await db.GetAsync<Item>(i => i.Id == item.Id)).Name);

            Assert.True(await db.DeleteAsync(item));
            // After DeleteAsync, GetAsync by key returns null rather than throwing, and only the
            // "b" row is left.
            Assert.Null(await db.GetAsync<Item>(item.Id));
            Assert.Single(await db.GetAllAsync<Item>());
            await db.CloseDatabase();
            Assert.True(File.Exists(Path.Combine(folder, "test.db")));
        }

        [Fact]
        public async Task StorageWritesReadsAndDeletes()
        {
            var storage = new OBStorageService(NewDatabase());
            await storage.Initialize();

            // Writing "list" again replaces the first array, and keys may hold values of different
            // types.
            await storage.WriteToBlobstorageAsync("list", new[] { 1, 2 });
            await storage.WriteToBlobstorageAsync("list", new[] { 3 });
            await storage.WriteToBlobstorageAsync("text", "plain");
            Assert.Equal(new[] { 3 }, await storage.ReadFromBlobstorageAsync<int[]>("list"));
            Assert.Equal("plain", await storage.ReadFromBlobstorageAsync<string>("text"));
            Assert.True(await storage.DeleteFromBlobstorageAsync("list"));
            Assert.False(await storage.BlobstorageContainsKeyAsync("list"));
            Assert.True(await storage.BlobstorageContainsKeyAsync("text"));

            var item = new Item { Name = "a" };
            // An empty table reads back as null, not as an empty list. The second
            // WriteToDatabaseAsync of the same item updates its row, as the read of "b" shows.
            Assert.Null(await storage.ReadAllFromDatabaseAsync<Item>());
            await storage.WriteToDatabaseAsync(item);
            item.Name = "b";
            await storage.WriteToDatabaseAsync(item);
            Assert.Equal("b", (await storage.ReadFromDatabaseAsync<Item>(i => i.Id == item.Id)).Name);
            Assert.True(await storage.DeleteFromDatabaseAsync(item));
            Assert.False(await storage.DatabaseContainsAsync(item));
        }

        [Fact]
        public async Task InitializePurgesSessionEntriesAndRunsCleanups()
        {
            // The first service stores one session-lifetime entry and one plain entry, then closes
            // its database so the second service opens the same file anew.
            var first = new OBStorageService(NewDatabase());
            await first.Initialize();
            await first.WriteToBlobstorageAsync("session", "s", hasSessionLifetime: true);
            await first.WriteToBlobstorageAsync("kept", "k");
            await first.Database.CloseDatabase();

            var second = new OBStorageService(NewDatabase());
            var cleaned = false;
            // Task.FromResult(cleaned = true) sets the flag when the cleanup is invoked. It is
            // added before Initialize, which is what runs it.
            second.AddCleanupTask(() => Task.FromResult(cleaned = true));
            await second.Initialize();

            Assert.False(await second.BlobstorageContainsKeyAsync("session"));
            Assert.Equal("k", await second.ReadFromBlobstorageAsync<string>("kept"));
            Assert.True(cleaned);
        }
    }
}
