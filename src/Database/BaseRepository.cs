/*
 * Stores model types through sqlite-net's async connection, in one file, with each type in a table
 * of its own. Every public call first makes sure the table exists, so a type needs no setup before
 * its first read or write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using SQLite;

namespace BasicApp.Database
{
    public interface IBaseRepository<T> where T : new()
    {
        Task<List<T>> GetAllAsync();

        Task UpdateAsync(T item);

        Task ReplaceAllAsync(IEnumerable<T> items);
    }

    /// <summary>
    /// A table per type, in one database file in the app's data folder.
    /// </summary>
    public class BaseRepository<T> : IBaseRepository<T> where T : new()
    {
        /// <summary>
        /// Each repository instance opens its own connection to the same file.
        /// </summary>
        private readonly SQLiteAsyncConnection _connection;

        public BaseRepository()
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            _connection = new SQLiteAsyncConnection(Path.Combine(folder, "BasicApp.db3"));
        }

        private async Task<SQLiteAsyncConnection> Table()
        {
            // CreateTableAsync creates a missing table and adds columns that are new to T, and it
            // runs before every call.
            await _connection.CreateTableAsync<T>();
            return _connection;
        }

        public async Task<List<T>> GetAllAsync() => await (await Table()).Table<T>().ToListAsync();

        public async Task UpdateAsync(T item) => await (await Table()).UpdateAsync(item);

        /// <summary>
        /// The delete and the insert share one transaction, so a failed insert keeps the old rows,
        /// and an empty items list leaves the table empty.
        /// </summary>
        public async Task ReplaceAllAsync(IEnumerable<T> items) => await (await Table()).RunInTransactionAsync(connection =>
        {
            connection.DeleteAll<T>();
            connection.InsertAll(items);
        });
    }
}
