/*
 * Checks that the opened SQLite file has the table layout the maintenance queries expect. The
 * constructor fills a map from each table name to its exact column list. CheckDatabaseSchema reads
 * the actual tables from sqlite_master and the columns of each matching table, and succeeds only
 * if every mapped table exists with exactly those columns, no more and no fewer. Any exception
 * during the check adds an error message and leaves the value false.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;

namespace IxdaRex.DataMaintainer
{
    public class DatabaseSchemaValidator : IDatabaseSchemaValidator
    {

        /// <summary>
        /// Compared with the struct's default value equality, so two instances match only when both
        /// the name and the type strings are equal, case included.
        /// </summary>
        public struct ColumnSchema
        {
            public string ColumnName { get; set; }
            public string ColumnType { get; set; }
        }

        private class TableInfoRow
        {
            public string Name { get; set; }
            public string Type { get; set; }
        }

        private readonly IDatabaseConnectionHandler _dbConnectionHandler;

        /// <summary>
        /// Types are stored as the exact text table_info is expected to report, so a column whose
        /// declared type differs in spelling or case fails the check.
        /// </summary>
        private IDictionary<string, IEnumerable<ColumnSchema>> TableSchemas;

        public DatabaseSchemaValidator(IDatabaseConnectionHandler dbConnectionHandler)
        {
            TableSchemas = new Dictionary<string, IEnumerable<ColumnSchema>>()
            {
                {"SampleSets",new[]
                    {
                        new ColumnSchema(){ColumnName = "Id",ColumnType = "INTEGER"},
                        new ColumnSchema(){ColumnName = "Session",ColumnType = "INTEGER"},
                        new ColumnSchema(){ColumnName = "Route",ColumnType = "INTEGER"},
                        new ColumnSchema(){ColumnName = "DateTime", ColumnType = "DATETIME"},
                        new ColumnSchema(){ColumnName = "Latencies", ColumnType = "BLOB"}
                    }
                },
                {"Routes", new []
                    {
                        new ColumnSchema(){ColumnName = "Id",ColumnType = "INTEGER"},
                        new ColumnSchema(){ColumnName = "Session",ColumnType = "INTEGER"},
                        new ColumnSchema(){ColumnName = "Popularity",ColumnType = "INTEGER"},
                        new ColumnSchema(){ColumnName = "RouteID",ColumnType = "INTEGER"}
                    }
                },
                {"RouteHosts",new[]
                    {
                        new ColumnSchema(){ColumnName = "Route", ColumnType = "INTEGER"},
                        new ColumnSchema(){ColumnName = "Host", ColumnType = "INTEGER"},
                        new ColumnSchema(){ColumnName = "Hop", ColumnType = "INTEGER"}
                    }
                },
                {"Hosts", new []
                    {
                        new ColumnSchema(){ColumnName = "Id", ColumnType = "INTEGER"},
                        new ColumnSchema(){ColumnName = "Session", ColumnType = "INTEGER"},
                        new ColumnSchema(){ColumnName = "IP", ColumnType = "TEXT"},
                        new ColumnSchema(){ColumnName = "DNS", ColumnType = "TEXT"},
                        new ColumnSchema(){ColumnName = "Description", ColumnType = "TEXT"},
                        new ColumnSchema(){ColumnName = "HostID", ColumnType = "INTEGER"},
                        new ColumnSchema(){ColumnName = "UpdateNumber", ColumnType = "INTEGER"}
                    }
                },
                {"AggregateSampleSets", new []
                    {
                        new ColumnSchema(){ColumnName = "ID", ColumnType = "INTEGER"},
                        new ColumnSchema(){ColumnName = "Timestamp", ColumnType = "INTEGER"},
                        new ColumnSchema(){ColumnName = "SessionAggregateCacheID", ColumnType = "INTEGER"}
                    }
                },
                {"AggregateDataPoints", new []
                    {
                        new ColumnSchema(){ColumnName = "ID", ColumnType = "INTEGER"},
                        new ColumnSchema(){ColumnName = "LatencyAverage", ColumnType = "REAL"},
                        new ColumnSchema(){ColumnName = "LatencyMinimum", ColumnType = "REAL"},
                        new ColumnSchema(){ColumnName = "LatencyMaximum", ColumnType = "REAL"},
                        new ColumnSchema(){ColumnName = "SentCount", ColumnType = "INTEGER"},
                        new ColumnSchema(){ColumnName = "LostCount", ColumnType = "INTEGER"},
                        new ColumnSchema(){ColumnName = "HasStartStop", ColumnType = "INTEGER"},
                        new ColumnSchema(){ColumnName = "HasNonParticipating", ColumnType = "INTEGER"},
                        new ColumnSchema(){ColumnName = "Jitter", ColumnType = "REAL"},
                        new ColumnSchema(){ColumnName = "HostDbID", ColumnType = "INTEGER"},
                        new ColumnSchema(){ColumnName = "AggregateSampleSetID", ColumnType = "INTEGER"}
                    }
                }
            };
            _dbConnectionHandler = dbConnectionHandler;
        }

        public Result<bool> CheckDatabaseSchema()
        {
            return _dbConnectionHandler.WithConnection<bool>(conn =>
            {
                Result<bool> result = new Result<bool>(false);

                try
                {
                    // Tables that are in the file but not in the map are ignored and never cause a
                    // failure.
                    var tables = conn.Query<string>(@"SELECT name FROM sqlite_master WHERE type='table'");

                    // Starts with every required table and removes each one once it is confirmed;
                    // whatever remains at the end is missing or mismatched.
                    var tablesRequired = new HashSet<string>(TableSchemas.Select(x => x.Key));

                    foreach (var table in tables)
                    {
                        // Table names are matched case-sensitively by the default string comparer.
                        if (tablesRequired.Contains(table))
                        {
                            //We have found a table that we require for IxdaRex to run.
                            var expected = new HashSet<ColumnSchema>(TableSchemas[table]);
                            var unexpected = new HashSet<ColumnSchema>();

                            //Get all the columns
                            var columns = conn.Query<TableInfoRow>($"PRAGMA table_info({table})");

                            // Each actual column either ticks off an expected entry or is recorded
                            // as unexpected. For example, if Routes also had a column Notes TEXT,
                            // expected would empty but unexpected would hold Notes, so Routes
                            // stays required and the check returns false.
                            foreach (var column in columns)
                            {
                                var cs = new ColumnSchema() {ColumnName = column.Name, ColumnType = column.Type};
                                if (expected.Contains(cs))
                                {
                                    expected.Remove(cs);
                                }
                                else
                                {
                                    unexpected.Add(cs);
                                }
                            }

                            //If we have found everything that we needed to and dont have anything unexpected, the table is what we needed.
                            if (!expected.Any() && !unexpected.Any())
                                tablesRequired.Remove(table);
                        }
                    }

                    // True only when nothing is left. A missing table and a table with wrong
                    // columns both produce false, without naming which table failed.
                    result.Value = !tablesRequired.Any();
                }
                catch
                {
                    // The caught exception is replaced by this single message, and Value remains
                    // false from its initial setting.
                    result.Errors.Add(
                        "Could not verify compatability with currently installed version of IxdaRex");
                }

                return result;
            });
        }
    }
}
