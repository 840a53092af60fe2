using System;

namespace ProductUpdater.CommandLine
{
    /// <summary>
    /// Being a flags enum, members combine bitwise, and MultipleUnique is Multiple and Unique
    /// together.
    /// </summary>
    [Flags]
    public enum ArgumentType
    {
        Required            = 0x0001,
        Unique              = 0x0002,
        Multiple            = 0x0004,
        /// <summary>
        /// AtMostOnce is zero, so it carries no bit and is what remains when no other flag is set.
        /// </summary>
        AtMostOnce          = 0x0000,
        /// <summary>
        /// Shares its value with Multiple, so the two cannot be told apart.
        /// </summary>
        LastOccurenceWins   = 0x0004,
        MultipleUnique      = Multiple | Unique,
    }

    public delegate void ErrorReporter(string message);

    /// <summary>
    /// Marks a public field as a named option. LongName defaults to the field's name; an empty
    /// ShortName gives the option no short form. DefaultValue is stored when the option is absent.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ArgumentAttribute : Attribute
    {
        public ArgumentAttribute(ArgumentType type)
        {
            Type = type;
        }

        public ArgumentType Type { get; private set; }

        public string ShortName { get; set; }

        public string LongName { get; set; }

        public object DefaultValue { get; set; }
    }

    /// <summary>
    /// Marks the field that takes the values given without an option name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DefaultArgumentAttribute : ArgumentAttribute
    {
        public DefaultArgumentAttribute(ArgumentType type)
            : base(type)
        {
        }
    }
}
