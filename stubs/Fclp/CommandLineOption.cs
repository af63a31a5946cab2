// Stand-in for the FluentCommandLineParser package (namespace Fclp), which the registry here does not
// serve: only the members that this tool calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Fclp
{
    /// <summary>
    /// One option, bound to one property of the parsed object. A List property takes every value
    /// given after the option; any other property exactly one.
    /// </summary>
    public class CommandLineOption
    {
        private readonly PropertyInfo _property;

        public char? ShortName { get; private set; }
        public string LongName { get; private set; }
        public string Description { get; private set; }

        public CommandLineOption(PropertyInfo property)
        {
            _property = property;
        }

        public CommandLineOption As(char shortName, string longName)
        {
            ShortName = shortName;
            return As(longName);
        }

        public CommandLineOption As(string longName)
        {
            LongName = longName;
            return this;
        }

        public CommandLineOption WithDescription(string description)
        {
            Description = description;
            return this;
        }

        /// <summary>
        /// "--" names the option by its long name, "-" by its short one.
        /// </summary>
        internal bool IsNamedBy(string arg, StringComparison comparison) =>
            arg.StartsWith("--")
                ? string.Equals(arg.Substring(2), LongName, comparison)
                : ShortName.HasValue && string.Equals(arg.Substring(1), ShortName.ToString(), comparison);

        /// <summary>
        /// Sets the property from the values and returns null, or returns the error and leaves the
        /// property as it is.
        /// </summary>
        internal string Bind(object target, IList<string> values)
        {
            var type = _property.PropertyType;
            var isList = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
            if (values.Count == 0)
            {
                return $"Option --{LongName} has no value";
            }

            if (!isList && values.Count > 1)
            {
                return $"Option --{LongName} takes one value, not '{string.Join(" ", values)}'";
            }

            var valueType = isList ? type.GetGenericArguments()[0] : Nullable.GetUnderlyingType(type) ?? type;
            var converted = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(valueType));
            foreach (var value in values)
            {
                var item = Convert(value, valueType);
                if (item == null)
                {
                    return $"Option --{LongName} cannot take the value '{value}'";
                }

                converted.Add(item);
            }

            _property.SetValue(target, isList ? converted : converted[0]);
            return null;
        }

        /// <summary>
        /// Enum names match in any case; numbers and dates are read with the invariant culture.
        /// Returns null for a value that the type can't hold.
        /// </summary>
        private static object Convert(string value, Type type)
        {
            if (type.IsEnum)
            {
                var name = Enum.GetNames(type)
                    .FirstOrDefault(n => string.Equals(n, value, StringComparison.OrdinalIgnoreCase));
                return name == null ? null : Enum.Parse(type, name);
            }

            try
            {
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                return null;
            }
        }
    }
}
