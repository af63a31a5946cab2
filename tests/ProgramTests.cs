/*
 * Runs Main end to end against a fresh sample data file in each test, then checks the exit code,
 * the printed output, and the rows or file size left behind. The cases are help, command-line
 * mistakes, delete by day count or by date, shrink after delete, shrink while another connection
 * holds a write lock, and a schema that no longer matches.
 */
using System;
using System.Globalization;
using System.IO;
using Microsoft.Data.Sqlite;
using Xunit;

namespace IxdaRex.DataMaintainer.Tests
{
    [Collection("Console")]
    public class ProgramTests
    {
        /// <summary>
        /// This is one line of the help's option list, used to show that the usage was printed; an
        /// option without a short name gets four spaces where the short name would be.
        /// </summary>
        private const string Usage = "--DeleteBeforeDate  Delete everything before this date.";

        [Fact]
        public void Help_PrintsTheSupportLineAndEveryOption()
        {
            var (exitCode, output) = MainRunner.Run("--help");

            Assert.Equal(0, exitCode);
            // The help output starts with the support line, printed ahead of the option list.
            Assert.StartsWith("For detailed help and examples, visit", output);
            Assert.Contains("-a, --Action  Action to take.", output);
            Assert.Contains("-f, --PPData  File to act on.", output);
            Assert.Contains("-d, --DeleteDaysOld  How many days to keep.", output);
            Assert.Contains(Usage, output);
        }

        [Theory]
        [InlineData("--DeleteDaysOld abc", "Option --DeleteDaysOld cannot take the value 'abc'")]
        [InlineData("", "For detailed help and examples, visit")]
        public void MistakenCommandLine_PrintsTheErrorAndTheUsage(string commandLine, string expectedStart)
        {
            // RemoveEmptyEntries turns the empty case into zero arguments, so Main prints the
            // usage with no error text before it and returns 1.
            var (exitCode, output) = MainRunner.Run(commandLine.Split(' ', StringSplitOptions.RemoveEmptyEntries));

            Assert.Equal(1, exitCode);
            Assert.StartsWith(expectedStart, output);
            Assert.Contains(Usage, output);
        }

        [Theory]
        [InlineData("--DeleteDaysOld")]
        [InlineData("--DeleteBeforeDate")]
        public void Delete_LeavesExactlyTheRecentSession(string option)
        {
            using var data = new SampleDataFile();
            // Both runs cut off about 30 days back, one by day count and one by the date of that
            // day, and both must keep the same rows.
            var value = option == "--DeleteDaysOld"
                ? "30"
                : DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

            var (exitCode, output) = MainRunner.Run("--Action", "delete", "--PPData", data.Path, option, value);

            Assert.Equal(0, exitCode);
            // This message is expected once the delete's transaction has been committed.
            Assert.Contains("Transaction committed successfully", output);
            // Each entry names a table, its key column, and the sorted, comma-joined keys that
            // must remain, so the comparison does not depend on row order.
            foreach (var (table, column, recentRows) in new[]
                     {
                         ("Sessions", "ID", "2"), ("Routes", "Id", "2"), ("SampleSets", "Id", "3,4"),
                         ("SessionAggregateCaches", "ID", "2"), ("AggregateSampleSets", "ID", "2"),
                         ("AggregateDataPoints", "ID", "3"), ("RouteHosts", "Host", "3"), ("Hosts", "Id", "3")
                     })
            {
                // group_concat over the ordered subquery gives the remaining keys as one string,
                // such as 3,4.
                Assert.Equal(recentRows,
                    data.Query($"SELECT group_concat({column}) FROM (SELECT {column} FROM {table} ORDER BY {column})"));
            }
        }

        /// <summary>
        /// Shrink is named first but runs after delete, or there would be nothing to give back.
        /// </summary>
        [Fact]
        public void Shrink_AfterDelete_MakesTheFileSmaller()
        {
            using var data = new SampleDataFile();
            // A recursive CTE adds 2000 SampleSets rows dated 60 days back, each with a 1000-byte
            // random blob, so about 2,000,000 bytes fall before the 30-day cut-off.
            data.Query("WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 2000) " +
                       "INSERT INTO SampleSets (Session, Route, DateTime, Latencies) " +
                       "SELECT 1, 1, CAST(strftime('%s', 'now', '-60 days') AS INTEGER), randomblob(1000) FROM n");
            var sizeBefore = new FileInfo(data.Path).Length;

            var (exitCode, output) = MainRunner.Run("--Action", "shrink", "delete", "--PPData", data.Path,
                "--DeleteDaysOld", "30");
            // Clears pooled connections that may still be open before the file is measured.
            SqliteConnection.ClearAllPools();

            Assert.Equal(0, exitCode);
            Assert.Contains("Datastore shrunk", output);
            // The file must end below a tenth of its former size, so most of the space freed by
            // the delete has to be returned.
            Assert.True(new FileInfo(data.Path).Length < sizeBefore / 10);
        }

        /// <summary>
        /// The file is put in WAL mode first, as every run leaves it; else the other program's lock
        /// stops the run at the schema check.
        /// </summary>
        [Fact]
        public void Shrink_WhileAnotherProgramWrites_FailsAndSaysSo()
        {
            using var data = new SampleDataFile();
            data.Query("PRAGMA journal_mode = WAL");
            using var otherProgram = data.Open();
            using var write = otherProgram.CreateCommand();
            // BEGIN IMMEDIATE takes the write lock at once, and the transaction is never committed
            // while the test runs, so the lock is held throughout Main.
            write.CommandText = "BEGIN IMMEDIATE; INSERT INTO Sessions (ID) VALUES (3);";
            write.ExecuteNonQuery();

            // Shrink alone needs no date option, so the run reaches the vacuum, which fails under
            // the lock, and Main returns 1.
            var (exitCode, output) = MainRunner.Run("--Action", "shrink", "--PPData", data.Path);

            Assert.Equal(1, exitCode);
            Assert.Contains("Shrinking the data file failed.", output);
            Assert.DoesNotContain("Datastore shrunk", output);
        }

        [Theory]
        [InlineData("ALTER TABLE Hosts DROP COLUMN DNS")]
        [InlineData("ALTER TABLE Hosts ADD COLUMN Country TEXT")]
        public void SchemaMismatch_ChangesNothing(string alteration)
        {
            using var data = new SampleDataFile();
            // Dropping a column and adding a column each count as a schema mismatch.
            data.Query(alteration);

            var (exitCode, output) = MainRunner.Run("--Action", "delete", "--PPData", data.Path, "--DeleteDaysOld", "30");

            Assert.Equal(1, exitCode);
            Assert.Contains("does not match the currently installed version of IxdaRex; nothing was changed.", output);
            // All four SampleSets rows remain, showing that the delete never ran.
            Assert.Equal("1,2,3,4", data.Query("SELECT group_concat(Id) FROM (SELECT Id FROM SampleSets ORDER BY Id)"));
        }
    }
}
