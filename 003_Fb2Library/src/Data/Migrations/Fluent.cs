using System;
using System.ComponentModel;

namespace Fb2Library.Data.Migrations
{
    /// <summary>
    /// Base of the fluent builders. It hides the object members so that only the builder's own
    /// steps are offered in a chain.
    /// </summary>
    public abstract class Fluent
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string ToString()
        {
            return base.ToString();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new Type GetType()
        {
            return base.GetType();
        }
    }
}
