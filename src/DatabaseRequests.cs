/*
 * Runs the two maintenance operations against the data store through the connection handler, each
 * on its own connection obtained from WithConnection. DeleteDataOlderThan removes time-stamped
 * sample data older than a cutoff and then, inside the same transaction, prunes rows left without
 * a parent, printing a count and elapsed time after each step. VacuumDatabase rebuilds the file
 * with SQLite's VACUUM, which is how the space freed by deletes is given back on disk.
 */
using System;
using Dapper;

namespace IxdaRex.DataMaintainer
{
    public class DatabaseRequests : IDatabaseRequests
    {
        private readonly IDatabaseConnectionHandler _dbConnectionHandler;

        public DatabaseRequests(IDatabaseConnectionHandler connectionHandler)
        {
            _dbConnectionHandler = connectionHandler;
        }

        public bool VacuumDatabase()
        {
            return (bool)_dbConnectionHandler.WithConnection(conn =>
            {
                var result = false;

                try
                {
                    // VACUUM failures are swallowed here, so the method returns false instead of
                    // raising an error, and the "shrunk" message is printed only on success.
                    conn.Execute("VACUUM");
                    result = true;
                    Console.WriteLine("Datastore shrunk");
                }
                catch
                {
                }

                return result;
            });
        }

        public bool DeleteDataOlderThan(DateTime oldestAllowedDateTime)
        {
            // The cutoff is converted once, outside the connection callback, and reused for both
            // time-based deletes.
            var oldestAllowed = oldestAllowedDateTime.ToUnixTime();

            return (bool)_dbConnectionHandler.WithConnection(conn =>
            {
                var result = false;

                var startTime = DateTime.Now;
                // All deletes share one transaction, so the pruning steps see the earlier deletes
                // and the store is never left with only some steps applied.
                using (var transaction = conn.BeginTransaction())
                {
                    try
                    {
                        // MinimumDate is in Unix time.
                        var deletedRowCount = conn.Execute("DELETE FROM SampleSets WHERE DateTime < @MinimumDate",
                            new
                            {
                                MinimumDate = oldestAllowed
                            }, transaction);

                        // The elapsed time is cast to int, so it truncates: a step taking 1.9
                        // seconds prints 1.
                        Console.WriteLine(
                            $"{deletedRowCount} samples deleted in {(int)(DateTime.Now - startTime).TotalSeconds} seconds");
                        startTime = DateTime.Now;

                        deletedRowCount = conn.Execute("DELETE FROM AggregateSampleSets WHERE TimeStamp < @MinimumDate",
                            new
                            {
                                MinimumDate = oldestAllowed
                            }, transaction);

                        Console.WriteLine(
                            $"{deletedRowCount} aggregated sample sets deleted in {(int)(DateTime.Now - startTime).TotalSeconds} seconds");
                        startTime = DateTime.Now;

                        // From here on each delete removes rows whose parent is gone, so the order
                        // matters, because a later step only catches orphans that the earlier
                        // steps created. For example, if every sample of a route is deleted, that
                        // route goes, then its RouteHosts rows, then any host that no remaining
                        // route mapping references.
                        deletedRowCount = conn.Execute(
                            "DELETE FROM AggregateDataPoints WHERE NOT EXISTS (SELECT 1 FROM AggregateSampleSets AggSS WHERE AggregateDataPoints.AggregateSampleSetId = AggSS.ID)",
                            transaction: transaction);

                        Console.WriteLine(
                            $"{deletedRowCount} aggregate datapoint deleted in {(int)(DateTime.Now - startTime).TotalSeconds} seconds");
                        startTime = DateTime.Now;

                        // This removes every route that no SampleSets row references, including
                        // routes that already had no samples before this run.
                        deletedRowCount =
                            conn.Execute(
                                "DELETE FROM routes WHERE NOT id IN (Select Route from SampleSets group by Route)", transaction: transaction);
                        Console.WriteLine(
                            $"{deletedRowCount} routes deleted in {(int)(DateTime.Now - startTime).TotalSeconds} seconds");
                        startTime = DateTime.Now;

                        deletedRowCount = conn.Execute(
                            "DELETE FROM Sessions WHERE NOT EXISTS (SELECT 1 FROM Routes R Where R.Session = Sessions.ID)", transaction: transaction);
                        Console.WriteLine(
                            $"{deletedRowCount} sessions deleted in {(int)(DateTime.Now - startTime).TotalSeconds} seconds");
                        startTime = DateTime.Now;

                        deletedRowCount = conn.Execute(
                            "DELETE FROM SessionAggregateCaches WHERE NOT EXISTS (SELECT 1 FROM Sessions S Where S.ID = SessionAggregateCaches.SessionID)", transaction: transaction);
                        Console.WriteLine(
                            $"{deletedRowCount} SessionAggregateCaches deleted in {(int)(DateTime.Now - startTime).TotalSeconds} seconds");
                        startTime = DateTime.Now;
                        deletedRowCount =
                            conn.Execute(
                                "DELETE FROM RouteHosts WHERE NOT EXISTS (SELECT 1 FROM Routes R WHERE R.ID = RouteHosts.Route)", transaction: transaction);
                        Console.WriteLine(
                            $"{deletedRowCount} route to host mappings deleted in {(int)(DateTime.Now - startTime).TotalSeconds} seconds");

                        startTime = DateTime.Now;

                        deletedRowCount = conn.Execute(
                            "DELETE FROM Hosts WHERE NOT EXISTS (SELECT 1 FROM RouteHosts RH WHERE RH.Host = Hosts.ID)", transaction: transaction);
                        Console.WriteLine(
                            $"{deletedRowCount} hosts deleted in {(int)(DateTime.Now - startTime).TotalSeconds} seconds");

                        Console.WriteLine("\nCommitting transaction to datastore...\n");
                        // result becomes true only after Commit returns, so a failed commit still
                        // goes through the rollback path.
                        transaction.Commit();
                        result = true;
                    }
                    catch
                    {
                        // Rolling back before rethrowing discards all earlier deletes. The
                        // rethrown exception reaches the handler, which reports it as an access
                        // error and leaves the result value at its default of false.
                        transaction.Rollback();
                        throw;
                    }
                }

                // Reached only when the commit succeeded, since any failure rethrows above.
                Console.WriteLine("Transaction committed successfully\n");
                return result;
            });
        }
    }
}
