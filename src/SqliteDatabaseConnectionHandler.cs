/*
 * Opens SQLite connections to one file path and runs caller-supplied work on them. GetConnection
 * opens a connection and switches it to write-ahead logging with normal synchronisation. Each
 * WithConnection overload opens a fresh connection, runs the callback and disposes the connection,
 * turning any exception into the same generic error message instead of letting it escape. The
 * overloads differ only in what the callback returns and how its value or errors are folded into
 * the returned Errors or Result.
 */
using System;
using System.Data;
using Microsoft.Data.Sqlite;

namespace IxdaRex.DataMaintainer
{
    public class SqliteDatabaseConnectionHandler : IDatabaseConnectionHandler
    {
        private readonly string _dbLocation;

        public SqliteDatabaseConnectionHandler(string dbLocation)
        {
            _dbLocation = dbLocation;
        }

        private IDbConnection GetConnection()
        {
            var connectionStringBuilder = new SqliteConnectionStringBuilder
            {
                DataSource = _dbLocation
            };

            var connectionString = connectionStringBuilder.ToString();
            // If the first open throws SqliteException, a new connection is built and opened once
            // more; an exception from that second attempt propagates to the caller.
            SqliteConnection connection = null;
            try
            {
                connection = new SqliteConnection(connectionString);
                connection.Open();
            }
            catch (SqliteException)
            {
                connection = new SqliteConnection(connectionString);
                connection.Open();
            }
            try
            {
                SetDatabaseToWalMode(connection);
                SetDatabaseSyncNormalMode(connection);
            }
            catch
            {
                connection.Dispose();
                throw;
            }
            return connection;
        }

        private void SetDatabaseToWalMode(SqliteConnection connection)
        {
            using var command = connection.CreateCommand();
            command.CommandText = "PRAGMA journal_mode = WAL";
            command.ExecuteNonQuery();
        }
        private void SetDatabaseSyncNormalMode(SqliteConnection connection)
        {
            using var command = connection.CreateCommand();
            command.CommandText = "PRAGMA synchronous = NORMAL";
            command.ExecuteNonQuery();
        }
        
        public Errors WithConnection(Action<IDbConnection> action)
        {
            var errors = new Errors();
            try
            {
                using var conn = GetConnection();
                action(conn);
            }
            catch
            {
                errors.Add("Could not access IxdaRex data.");
            }

            return errors;
        }

        /// <summary>
        /// On failure the value stays default(T), for example false for bool, and the errors list
        /// carries the message.
        /// </summary>
        public Result<T> WithConnection<T>(Func<IDbConnection, T> action)
        {
            Result<T> result = new Result<T>(default(T));
            try
            {
                using (var conn = GetConnection())
                {
                    result.Value = action(conn);
                }
            }
            catch
            {
                result.Errors.Add("Could not access IxdaRex data.");
            }

            return result;
        }

        public Result<T> WithConnection<T>(Func<IDbConnection, Result<T>> action)
        {
            Result<T> result = new Result<T>(default(T));
            try
            {
                using (var conn = GetConnection())
                {
                    // The callback result's errors are passed to this result's errors through
                    // SendErrorsTo, and its return value becomes Value.
                    result.Value = action(conn).SendErrorsTo(result.Errors);
                }
            }
            catch
            {
                result.Errors.Add("Could not access IxdaRex data.");
            }

            return result;
        }

        public Errors WithConnection(Func<IDbConnection, Errors> action)
        {
            var errors = new Errors();
            try
            {
                using var conn = GetConnection();
                errors.AddRange(action(conn));
            }
            catch
            {
                errors.Add("Could not access IxdaRex data.");
            }

            return errors;
        }
    }
}
