/*
 * Sets out a storage contract in two parts: a catalogue of named, versioned databases, and generic
 * table and row operations on whichever database is currently open. A caller registers a name,
 * opens it, then creates tables and reads or writes rows. Methods returning int report the number
 * of rows affected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Storage
{
    public interface IDatabaseService
    {
        Task<bool> CreateDatabaseAsync(string databaseName, int version);
        Task<bool> DeleteDatabaseAsync(string databaseName);
        Task<List<DatabaseConfiguration>> GetConfigurationsAsync();

        /// <summary>
        /// Holds the catalogue record of the database opened last; the table and row methods below
        /// act on that database.
        /// </summary>
        DatabaseConfiguration CurrentDatabase { get; }
        Task<DatabaseConfiguration> OpenDatabase(string databaseName);
        void CloseDatabase();

        Task<bool> CreateTableAsync<T>() where T : new();
        Task<int> DeleteAsync(object item);
        Task<int> DeleteAllAsync(IEnumerable items);
        Task<int> DropTableAsync<T>() where T : new();
        Task<T> GetAsync<T>(object pk) where T : new();
        Task<T> GetAsync<T>(Expression<Func<T, bool>> predicate) where T : new();
        Task<List<T>> GetAllAsync<T>() where T : new();
        Task<List<T>> GetAllAsync<T>(Expression<Func<T, bool>> func) where T : new();
        Task<int> InsertAsync(object item);
        Task<int> InsertAllAsync(IEnumerable itemList);
        Task<int> InsertOrReplaceAsync(object item);
        Task<bool> UpdateAsync(object item);
        Task<int> UpdateAllAsync(IEnumerable items);
    }
}
