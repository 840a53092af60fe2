/// <summary>
/// Immutable key and value with value equality.
/// </summary>
/// <typeparam name="T0">The type of the key.</typeparam>
/// <typeparam name="T1">The type of the value.</typeparam>
internal sealed class KeyValue<T0, T1> {
    /// <summary>
    /// Hidden from the debugger's variable view so only Key() and Value appear there.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 key;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 value;

    /// <summary>
    /// Initializes a new instance of <see cref="KeyValue{T0,T1}"/>.
    /// </summary>
    /// <param name="item1">The key.</param>
    /// <param name="item2">The value.</param>
    [System.Diagnostics.DebuggerHidden]
    public KeyValue(T0 item1, T1 item2) {
        // Both fields are readonly, so an instance never changes and keeps a stable hash while it
        // is stored as a dictionary or set key.
        key = item1;
        value = item2;
    }

    /// <summary>Gets the key.</summary>
    /// <returns>The key.</returns>
    public T0 Key() {
        // This is a method, not a property, so callers write Key() with parentheses. Changing it
        // to a property breaks every call site.
        return this.key;
    }

    /// <summary>Gets the value.</summary>
    public T1 Value {
        get { return this.value; }
    }

    /// <summary>
    /// Returns a string that represents the value of this instance.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
        // The text is "(key, value)". A null part appends nothing, so it prints as an empty slot.
        System.Text.StringBuilder builder = new System.Text.StringBuilder("(");
        builder.Append(key);
        builder.Append(", ");
        builder.Append(value);
        builder.Append(")");
        return builder.ToString();
    }

    /// <summary>
    /// Returns whether the specified object holds an equal key and value.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj) {
        KeyValue<T0, T1> other;
        // The class is sealed, so only a KeyValue with the same type arguments can compare equal.
        // Null returns false.
        KeyValue<T0, T1> candidate = obj as KeyValue<T0, T1>;
        if ((object)candidate == null) {
            return false;
        }

        other = candidate;
        // The default comparer treats two null keys as equal and never throws on null.
        if (!System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.key, other.key)) return false;
        return System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.value, other.value);
    }

    /// <summary>
    /// Calculates a hash code from the key and the value.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
        // The seed differs from the other records', but equality already requires the exact same
        // type. Multiplying before adding makes the key and value positions matter, and overflow
        // wraps silently.
        int hash = 570489955;
        hash = -1521134295 * hash + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(key);
        hash = -1521134295 * hash + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(value);
        return hash;
    }
}
