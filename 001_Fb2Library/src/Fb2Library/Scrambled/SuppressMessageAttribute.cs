/*
 * Declares an attribute whose constructor takes a category and a check id but discards both, so it
 * keeps no state; it is also hidden from editor browsing.
 */
using System;
using System.ComponentModel;

namespace Fb2Library.Scrambled
{
    /// <summary>
    /// It may be applied several times to one target, and derived types do not inherit it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Field | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Assembly, AllowMultiple = true, Inherited = false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class SuppressMessageAttribute : Attribute
    {
        // ReSharper disable UnusedParameter.Local
        // ReSharper disable MemberCanBePrivate.Global
        public SuppressMessageAttribute(string category, string checkId)
        // ReSharper restore MemberCanBePrivate.Global
        // ReSharper restore UnusedParameter.Local
        {
        }
    }
}
