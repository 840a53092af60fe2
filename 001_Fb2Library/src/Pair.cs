/// <summary>
/// Immutable pair of two values with value equality.
/// </summary>
/// <typeparam name="T0">The type of the first value.</typeparam>
/// <typeparam name="T1">The type of the second value.</typeparam>
internal sealed class Pair<T0, T1> {
    /// <summary>
    /// Hidden from the debugger's variable view so only the First and Second properties appear
    /// there.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 first;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 second;

    /// <summary>
    /// Initializes a new instance of <see cref="Pair{T0,T1}"/>.
    /// </summary>
    /// <param name="item1">The first value.</param>
    /// <param name="item2">The second value.</param>
    [System.Diagnostics.DebuggerHidden]
    public Pair(T0 item1, T1 item2) {
        // Both fields are readonly, so a pair never changes after construction and keeps the same
        // hash while it is stored in a hash set or dictionary.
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

    /// <summary>
    /// Returns a string that represents the value of this instance.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
        // The text is "(first, second)". A null value appends nothing, so (null, 5) prints as "(,
        // 5)".
        System.Text.StringBuilder builder = new System.Text.StringBuilder("(");
        builder.Append(first);
        builder.Append(", ");
        builder.Append(second);
        builder.Append(")");
        return builder.ToString();
    }

    /// <summary>
    /// Returns whether the specified object is a pair with equal values.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj) {
        Pair<T0, T1> other;
        // The class is sealed, so "as" only matches another pair with the same type arguments.
        // Null or any other type returns false.
        Pair<T0, T1> candidate = obj as Pair<T0, T1>;
        if ((object)candidate == null) {
            return false;
        }

        other = candidate;
        // The default comparer accepts null, so two null firsts count as equal and no
        // NullReferenceException is thrown.
        if (!System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.first, other.first)) return false;
        return System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.second, other.second);
    }

    /// <summary>
    /// Calculates a hash code from both values.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
        // Each step multiplies by the same constant and adds the next value's hash, wrapping on
        // overflow in the default unchecked context. Because the first value's hash is multiplied
        // once more than the second's, swapping the two values usually changes the result. Equal
        // pairs always give equal hashes.
        int hash = -1986381601;
        hash = -1521134295 * hash + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(first);
        hash = -1521134295 * hash + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(second);
        return hash;
    }
}
