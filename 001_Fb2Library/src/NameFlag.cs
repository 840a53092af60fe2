/// <summary>
/// Immutable name with a flag telling whether it does not exist.
/// </summary>
/// <typeparam name="T0">The type of the name.</typeparam>
/// <typeparam name="T1">The type of the flag.</typeparam>
internal sealed class NameFlag<T0, T1> {
    /// <summary>
    /// Hidden from the debugger's variable view so only Name() and isNotExists are shown.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 name;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 notExists;

    /// <summary>
    /// Initializes a new instance of <see cref="NameFlag{T0,T1}"/>.
    /// </summary>
    /// <param name="item1">The name.</param>
    /// <param name="item2">The flag.</param>
    [System.Diagnostics.DebuggerHidden]
    public NameFlag(T0 item1, T1 item2) {
        // The fields are readonly, so an instance never changes after construction. This keeps its
        // hash stable inside hashed collections.
        name = item1;
        notExists = item2;
    }

    /// <summary>Gets the name.</summary>
    /// <returns>The name.</returns>
    public T0 Name() {
        // This is exposed as a method while the flag is a property, so callers use Name() but
        // isNotExists without parentheses.
        return this.name;
    }

    /// <summary>Gets the flag.</summary>
    public T1 isNotExists {
        get { return this.notExists; }
    }

    /// <summary>
    /// Returns a string that represents the value of this instance.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
        // The separator here is " : ", unlike the ", " used by Pair. A null name or flag appends
        // nothing.
        System.Text.StringBuilder builder = new System.Text.StringBuilder("(");
        builder.Append(name);
        builder.Append(" : ");
        builder.Append(notExists);
        builder.Append(")");
        return builder.ToString();
    }

    /// <summary>
    /// Returns whether the specified object holds an equal name and flag.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj) {
        NameFlag<T0, T1> other;
        // The class is sealed, so a null argument or any other type, including Pair, returns
        // false.
        NameFlag<T0, T1> candidate = obj as NameFlag<T0, T1>;
        if ((object)candidate == null) {
            return false;
        }

        other = candidate;
        // The name is compared first and the method returns early on a mismatch. The default
        // comparer handles null names without throwing.
        if (!System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.name, other.name)) return false;
        return System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.notExists, other.notExists);
    }

    /// <summary>
    /// Calculates a hash code from the name and the flag.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
        // The name's hash is multiplied once more than the flag's, so both positions affect the
        // result. Overflow wraps silently.
        int hash = 31078963;
        hash = -1521134295 * hash + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(name);
        hash = -1521134295 * hash + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(notExists);
        return hash;
    }
}
