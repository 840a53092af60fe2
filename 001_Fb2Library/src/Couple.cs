/// <summary>
/// Immutable pair of two values with value equality.
/// </summary>
/// <typeparam name="T0">The type of the first value.</typeparam>
/// <typeparam name="T1">The type of the second value.</typeparam>
internal sealed class Couple<T0, T1> {
    /// <summary>
    /// Hidden from the debugger's variable view so only First and Second are shown.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 first;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 second;

    /// <summary>Initializes a new instance of <see cref="Couple{T0,T1}" />.</summary>
    ///  <param name="item1">The first value.</param>
    ///  <param name="item2">The second value.</param>
    [System.Diagnostics.DebuggerHidden]
    public Couple(T0 item1, T1 item2) {
        // The fields are readonly, so a couple never changes and keeps a stable hash in hashed
        // collections.
        first = item1;
        second = item2;
    }

    /// <summary>Gets the first value.</summary>
    public T0 First {
        get { return this.first; }
    }

    /// <summary>Gets the second value.</summary>
    public T1 Second {
        get { return this.second; }
    }

    /// <summary>Returns a string that represents the value of this instance.</summary>
    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
        // Uses a fixed bracket prefix and separator that differ from Pair's. A null value appends
        // nothing.
        System.Text.StringBuilder builder = new System.Text.StringBuilder("([");
        builder.Append(first);
        builder.Append(" ({) ");
        builder.Append(second);
        builder.Append(")");
        return builder.ToString();
    }

    /// <summary>Returns whether the specified object is a couple with equal values.</summary>
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj) {
        Couple<T0, T1> other;
        // The class is sealed, so a Pair with the same values is still not equal to a Couple. Null
        // returns false.
        Couple<T0, T1> candidate = obj as Couple<T0, T1>;
        if ((object)candidate == null) {
            return false;
        }

        other = candidate;
        // The default comparer handles null values on both sides without throwing.
        if (!System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.first, other.first)) return false;
        return System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.second, other.second);
    }

    /// <summary>Calculates a hash code from both values.</summary>
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
        // Order-sensitive combination: swapping First and Second usually changes the hash.
        // Overflow wraps silently.
        int hash = 1342244929;
        hash = -1521134295 * hash + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(first);
        hash = -1521134295 * hash + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(second);
        return hash;
    }
}
