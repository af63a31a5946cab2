// Stand-in for the FluentCommandLineParser package (namespace Fclp), which the registry here does not
// serve: only the members that this tool calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Fclp
{
    /// <summary>
    /// Parses "-x" and "--Name" options, each followed by its values, into the properties of Object.
    /// A property whose option is not given is left as it is.
    /// </summary>
    public class FluentCommandLineParser<T> where T : new()
    {
        private readonly List<CommandLineOption> _options = new List<CommandLineOption>();

        public bool IsCaseSensitive { get; set; } = true;
        public T Object { get; } = new T();
        public HelpCommandLineOption HelpOption { get; private set; }
        public IEnumerable<CommandLineOption> Options => _options;

        public CommandLineOption Setup<TProperty>(Expression<Func<T, TProperty>> property)
        {
            var option = new CommandLineOption((PropertyInfo)((MemberExpression)property.Body).Member);
            _options.Add(option);
            return option;
        }

        public HelpCommandLineOption SetupHelp(params string[] names)
        {
            HelpOption = new HelpCommandLineOption(names);
            return HelpOption;
        }

        /// <summary>
        /// A help name anywhere shows the help and binds nothing; otherwise every error is gathered
        /// into ErrorText, one a line.
        /// </summary>
        public ICommandLineParserResult Parse(string[] args)
        {
            var result = new CommandLineParserResult { EmptyArgs = args.Length == 0 };
            var comparison = IsCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            if (HelpOption != null && args.Any(arg => HelpOption.IsNamedBy(arg, comparison)))
            {
                HelpOption.ShowHelp(_options);
                result.HelpCalled = true;
                return result;
            }

            var errors = new List<string>();
            for (var i = 0; i < args.Length; i++)
            {
                if (!IsOptionName(args[i]))
                {
                    errors.Add($"Unexpected value '{args[i]}'");
                    continue;
                }

                var values = args.Skip(i + 1).TakeWhile(arg => !IsOptionName(arg)).ToList();
                var option = _options.FirstOrDefault(o => o.IsNamedBy(args[i], comparison));
                var error = option == null ? $"Unknown option {args[i]}" : option.Bind(Object, values);
                if (error != null)
                {
                    errors.Add(error);
                }

                i += values.Count;
            }

            result.ErrorText = string.Join(Environment.NewLine, errors);
            return result;
        }

        /// <summary>
        /// A dash followed by a digit starts a negative number, not an option.
        /// </summary>
        private static bool IsOptionName(string arg) => arg.Length > 1 && arg[0] == '-' && !char.IsDigit(arg[1]);
    }
}
