using System;

namespace Fb2Library
{
    /// <summary>
    /// Marks a parameter, member or return value that is never null; a note for the reader and
    /// for code analysis, with no effect at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method | AttributeTargets.ReturnValue | AttributeTargets.Delegate)]
    public sealed class NotNullAttribute : Attribute
    {
    }
}
