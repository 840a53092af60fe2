/*
 * Turns a string array into field values on a destination object in two passes. ParseArguments
 * matches each token to an Argument built by reflection from the ArgumentAttribute fields and
 * collects converted values inside it. It then calls Finish on every Argument to check required
 * options and write the fields. Errors go to the reporter and parsing carries on, so one run
 * reports every problem, and the bool result tells whether any occurred. ArgumentsUsage builds
 * help text from the same Argument list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace ProductUpdater.CommandLine
{
    /// <summary>
    /// Fills the fields of an object marked with ArgumentAttribute from a command line. Options are
    /// written /name:value, -name:value, --name value or -name (a bool flag); a value without a name
    /// goes to the DefaultArgumentAttribute field.
    /// </summary>
    public static class CommandLineParser
    {
        public static bool ParseArguments(string[] args, object destination)
        {
            return ParseArguments(args, destination, Console.Error.WriteLine);
        }

        public static bool ParseArguments(string[] args, object destination, ErrorReporter reporter)
        {
            List<Argument> arguments = GetArguments(destination.GetType());
            Argument defaultArgument = arguments.Find(a => a.IsDefault);
            bool hadError = false;

            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                // A lone '-' or '/' has length 1 and is treated as a bare value, not an option.
                if (arg.Length > 1 && (arg[0] == '/' || arg[0] == '-'))
                {
                    // Every leading '-' and '/' is stripped, so /x, -x and --x name the same
                    // option. Example: "--out=log.txt" leaves "out=log.txt"; the separator at
                    // index 3 splits it into name "out" and value "log.txt".
                    string name = arg.TrimStart('-', '/');
                    string value = null;
                    int separator = name.IndexOfAny(new[] { ':', '=' });
                    if (separator >= 0)
                    {
                        value = name.Substring(separator + 1);
                        name = name.Substring(0, separator);
                    }

                    // The default argument is never matched by name; names compare without case
                    // against the long or short name, and the first match in field order wins.
                    Argument argument = arguments.Find(a => !a.IsDefault && a.HasName(name));
                    if (argument == null)
                    {
                        reporter(string.Format("Unrecognized command line argument '{0}'", arg));
                        hadError = true;
                        continue;
                    }

                    // With no inline value, a bool option becomes true, as in "-verbose". Any
                    // other type takes the next token, which ++i then skips, so "--count 5" sets 5
                    // even if that token began with '-'.
                    if (value == null)
                    {
                        if (argument.ElementType == typeof(bool))
                        {
                            value = bool.TrueString;
                        }
                        else if (i + 1 < args.Length)
                        {
                            value = args[++i];
                        }
                        else
                        {
                            reporter(string.Format("Missing value for command line argument '{0}'", argument.LongName));
                            hadError = true;
                            continue;
                        }
                    }

                    hadError |= !argument.SetValue(value, reporter);
                }
                else if (defaultArgument != null)
                {
                    hadError |= !defaultArgument.SetValue(arg, reporter);
                }
                else
                {
                    reporter(string.Format("Unrecognized command line argument '{0}'", arg));
                    hadError = true;
                }
            }

            // Finish runs for every argument even after errors, so missing required options are
            // reported too; fields are written only here, after all tokens are read.
            foreach (Argument argument in arguments)
            {
                hadError |= !argument.Finish(destination, reporter);
            }

            return !hadError;
        }

        public static string ArgumentsUsage(Type argumentType)
        {
            StringBuilder builder = new StringBuilder();
            foreach (Argument argument in GetArguments(argumentType))
            {
                // Example: an optional Int32 field named count renders as [/count:<Int32>], and an
                // optional default string[] named files as [<files>]...
                string text = argument.IsDefault ? "<" + argument.LongName + ">" : "/" + argument.LongName + ":<" + argument.ElementType.Name + ">";
                if ((argument.Type & ArgumentType.Required) == 0)
                {
                    text = "[" + text + "]";
                }
                if (argument.IsCollection)
                {
                    text += "...";
                }
                builder.AppendLine("    " + text);
            }
            return builder.ToString();
        }

        private static List<Argument> GetArguments(Type type)
        {
            List<Argument> arguments = new List<Argument>();
            // Only public instance fields are seen; reflection does not guarantee their order,
            // which sets both the usage order and which of two clashing names wins.
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                ArgumentAttribute attribute = (ArgumentAttribute)Attribute.GetCustomAttribute(field, typeof(ArgumentAttribute));
                if (attribute != null)
                {
                    arguments.Add(new Argument(attribute, field));
                }
            }
            return arguments;
        }

        private sealed class Argument
        {
            private readonly ArgumentAttribute attribute;
            private readonly FieldInfo field;
            private readonly ArrayList values = new ArrayList();

            public Argument(ArgumentAttribute attribute, FieldInfo field)
            {
                this.attribute = attribute;
                this.field = field;
                IsCollection = field.FieldType.IsArray;
                ElementType = IsCollection ? field.FieldType.GetElementType() : field.FieldType;
                // Without an explicit long name, the field name is lower-cased, so a field
                // OutputDir answers to /outputdir.
                LongName = string.IsNullOrEmpty(attribute.LongName) ? field.Name.ToLowerInvariant() : attribute.LongName;
            }

            public ArgumentType Type { get { return attribute.Type; } }

            public bool IsDefault { get { return attribute is DefaultArgumentAttribute; } }

            public bool IsCollection { get; private set; }

            public Type ElementType { get; private set; }

            public string LongName { get; private set; }

            public bool HasName(string name)
            {
                return string.Equals(name, LongName, StringComparison.OrdinalIgnoreCase)
                    || (!string.IsNullOrEmpty(attribute.ShortName) && string.Equals(name, attribute.ShortName, StringComparison.OrdinalIgnoreCase));
            }

            public bool SetValue(string text, ErrorReporter reporter)
            {
                object value;
                try
                {
                    // Enums parse by name without case or by number. Other types go through
                    // Convert.ChangeType with the invariant culture, so "1.5" reads as a double on
                    // any locale. Any exception becomes one reported error.
                    value = ElementType.IsEnum
                        ? Enum.Parse(ElementType, text, true)
                        : Convert.ChangeType(text, ElementType, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    reporter(string.Format("'{0}' is not a valid value for the '{1}' command line option", text, LongName));
                    return false;
                }

                // A second value is refused unless Multiple is set, arrays included, so a
                // collection without that bit can hold one element.
                if (values.Count > 0 && (Type & ArgumentType.Multiple) == 0)
                {
                    reporter(string.Format("Duplicate '{0}' argument", LongName));
                    return false;
                }
                // Unique compares converted values with Equals, so for an enum "Red" and "red"
                // count as the same value.
                if ((Type & ArgumentType.Unique) != 0 && values.Contains(value))
                {
                    reporter(string.Format("Duplicate '{0}' argument '{1}'", LongName, text));
                    return false;
                }
                if (!IsCollection)
                {
                    // a repeated scalar with the Multiple (LastOccurenceWins) bit keeps the last value
                    values.Clear();
                }
                values.Add(value);
                return true;
            }

            public bool Finish(object destination, ErrorReporter reporter)
            {
                // With no values, a Required argument fails; otherwise a non-null DefaultValue is
                // written, and without one the field keeps what the destination already held.
                if (values.Count == 0)
                {
                    if ((Type & ArgumentType.Required) != 0)
                    {
                        reporter(string.Format("Missing required argument '{0}'.", LongName));
                        return false;
                    }
                    if (attribute.DefaultValue != null)
                    {
                        field.SetValue(destination, attribute.DefaultValue);
                    }
                    return true;
                }

                // Arrays are written as a new typed array of ElementType in token order; scalars
                // take the single value left after the clear above.
                field.SetValue(destination, IsCollection ? values.ToArray(ElementType) : values[0]);
                return true;
            }
        }
    }
}
