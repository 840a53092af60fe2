using System;

namespace Fb2Library
{
    /// <summary>
    /// Marks the method that raises PropertyChanged with the name of the changed property; a note
    /// for the reader and for code analysis, with no effect at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyAttribute : Attribute
    {
    }
}
