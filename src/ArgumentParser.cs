/*
 * Builds a case-insensitive command-line parser for the maintenance arguments, registers the help
 * switches and the four options, then parses the given arguments. Parse returns both the
 * configured parser and its result, so the caller can inspect errors, help requests and the bound
 * argument object together.
 */
using System;
using Fclp;

namespace IxdaRex.DataMaintainer
{
    public static class ArgumentParser
    {

        public static FluentCommandLineParser<DataMaintainenceArguments> GetParser() =>
            new FluentCommandLineParser<DataMaintainenceArguments>
            {
                IsCaseSensitive = false
            };

        public static (FluentCommandLineParser<DataMaintainenceArguments>, ICommandLineParserResult) Parse(string[] args)
        {
            var parser = GetParser();

            // Any of -h, --help or -? triggers the callback, which prints a pointer to further
            // help followed by the generated option list.
            parser.SetupHelp(new [] {"h", "help", "?"})
                .Callback(message =>
                    Console.WriteLine(
                        "For detailed help and examples, visit http://www.support-site.example/kb/118" +
                        Environment.NewLine + message));

            // Actions binds to a list, so several values can follow one switch, as in the
            // description's example.
            parser.Setup(x => x.Actions)
                .As('a', "Action")
                .WithDescription("Action to take. Delete will Delete the data, and Shrink will also reduce the data file size. Example: --Action delete shrink ");

            parser.Setup(x => x.File)
                .As('f', "PPData")
                .WithDescription(
                    "File to act on. This should be that path to your sessions.ppdata file. Example: --PPData \"%localappdata%\\IxdaRex 5\\sessions.ppdata\" ")
                ;

            parser.Setup(x => x.DeleteDaysOld)
                .As('d', "DeleteDaysOld")
                .WithDescription(
                    "How many days to keep. Everything older than this will be deleted. Example: --DeleteDaysOld 30");

            parser.Setup(x => x.DeleteBeforeDate)
                .As("DeleteBeforeDate")
                .WithDescription(
                    "Delete everything before this date. Can be used instead of DeleteBeforeDays. Example: --DeleteBeforeDate \"2019-01-01\"");

            var result = parser.Parse(args);

            return (parser, result);
        }
    }

}
