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
}
