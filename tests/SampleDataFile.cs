using System;
using System.IO;
using Microsoft.Data.Sqlite;

namespace IxdaRex.DataMaintainer.Tests
{
    /// <summary>
    /// A data file made from stubs/sessions.sql in the temp folder, deleted on Dispose.
    /// </summary>
    public sealed class SampleDataFile : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"{Guid.NewGuid()}.ppdata");

        public SampleDataFile()
        {
            Query(File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "sessions.sql")));
        }

        /// <summary>
        /// Runs the SQL on a connection of its own and returns the first column of the first row.
        /// </summary>
        public string Query(string sql)
        {
            using var connection = Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            return command.ExecuteScalar()?.ToString();
        }

        public SqliteConnection Open()
        {
            var connection = new SqliteConnection($"Data Source={Path};Pooling=False");
            connection.Open();
            return connection;
        }

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            foreach (var file in Directory.GetFiles(System.IO.Path.GetTempPath(), System.IO.Path.GetFileName(Path) + "*"))
            {
                File.Delete(file);
            }
        }
    }
}
