/*
 * Runs the maintenance command line: it parses the arguments, validates them, checks the data
 * file's schema, then performs the requested delete and shrink. Each stage prints its own messages
 * and returns 1 at its first failure, so a later stage never runs on input that an earlier one
 * rejected.
 */
using System;
using System.Linq;

namespace IxdaRex.DataMaintainer
{
    public static class Program
    {
        /// <summary>
        /// Returns 0 when every requested action succeeded (or help was shown), and 1 otherwise.
        /// Delete runs before Shrink whatever their order on the command line.
        /// </summary>
        public static int Main(string[] args)
        {
            var (parser, parseResult) = ArgumentParser.Parse(args);
            if (parseResult.HelpCalled)
            {
                // The help text was already printed during parsing, so there is nothing left to do
                // here.
                return 0;
            }

            // An empty command line has no parse errors but still counts as a mistake: the usage
            // is printed and 1 is returned.
            if (parseResult.HasErrors || parseResult.EmptyArgs)
            {
                if (parseResult.HasErrors)
                {
                    Console.WriteLine(parseResult.ErrorText);
                }

                parser.HelpOption.ShowHelp(parser.Options);
                return 1;
            }

            var arguments = parser.Object;
            var argumentErrors = new ArgumentValidator().Validate(arguments);
            // Every validation message is printed before the check, not only the first one.
            argumentErrors.ForEach(Console.WriteLine);
            if (argumentErrors.Any())
            {
                return 1;
            }

            var connectionHandler = new SqliteDatabaseConnectionHandler(arguments.File);
            var schemaResult = new DatabaseSchemaValidator(connectionHandler).CheckDatabaseSchema();
            // Schema errors are printed even when the check passes.
            schemaResult.Errors.ForEach(Console.WriteLine);
            if (!schemaResult.Value)
            {
                Console.WriteLine(
                    $"{arguments.File} does not match the currently installed version of IxdaRex; nothing was changed.");
                return 1;
            }

            var databaseRequests = new DatabaseRequests(connectionHandler);
            if (arguments.Actions.Contains(MaintainenceAction.Delete))
            {
                // DeleteBeforeDate wins when it is set; otherwise the day count is subtracted from
                // the local time now, so 1.5 gives a cut-off 36 hours ago.
                var oldestAllowed = arguments.DeleteBeforeDate ?? DateTime.Now.AddDays(-arguments.DeleteDaysOld.Value);
                if (!databaseRequests.DeleteDataOlderThan(oldestAllowed))
                {
                    Console.WriteLine("Deleting the old data failed; nothing was deleted.");
                    return 1;
                }
            }

            // VacuumDatabase is called only when Shrink was requested, and never after a failed
            // delete, because that case has already returned above.
            if (arguments.Actions.Contains(MaintainenceAction.Shrink) && !databaseRequests.VacuumDatabase())
            {
                Console.WriteLine("Shrinking the data file failed.");
                return 1;
            }

            return 0;
        }
    }
}
