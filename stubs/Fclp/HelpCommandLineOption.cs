// Stand-in for the FluentCommandLineParser package (namespace Fclp), which the registry here does not
// serve: only the members that this tool calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fclp
{
    /// <summary>
    /// The option that shows help; any of its names, with one dash or two, calls it.
    /// </summary>
    public class HelpCommandLineOption
    {
        private readonly string[] _names;
        private Action<string> _callback;

        public HelpCommandLineOption(string[] names)
        {
            _names = names;
        }

        public HelpCommandLineOption Callback(Action<string> callback)
        {
            _callback = callback;
            return this;
        }

        /// <summary>
        /// Hands the callback the option list, one option a line: its names and its description.
        /// </summary>
        public void ShowHelp(IEnumerable<CommandLineOption> options)
        {
            _callback?.Invoke(string.Join(Environment.NewLine, options.Select(option =>
                $"  {(option.ShortName.HasValue ? $"-{option.ShortName}, " : "    ")}--{option.LongName}  {option.Description}")));
        }

        internal bool IsNamedBy(string arg, StringComparison comparison) =>
            arg.StartsWith("-") && _names.Any(name => string.Equals(arg.TrimStart('-'), name, comparison));
    }
}
