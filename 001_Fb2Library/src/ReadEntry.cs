/// <summary>
/// Immutable book with its read flag.
/// </summary>
/// <typeparam name="T0">The type of the book.</typeparam>
/// <typeparam name="T1">The type of the flag.</typeparam>
internal sealed class ReadEntry<T0, T1> {
    /// <summary>
    /// Hidden from the debugger's variable view so only Book() and isRead are shown.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 book;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 read;

    /// <summary>
    /// Initializes a new instance of <see cref="ReadEntry{T0,T1}"/>.
    /// </summary>
    /// <param name="item1">The book.</param>
    /// <param name="item2">The read flag.</param>
    [System.Diagnostics.DebuggerHidden]
    public ReadEntry(T0 item1, T1 item2) {
        // The fields are readonly, so an entry is immutable and keeps a stable hash in hashed
        // collections.
        book = item1;
        read = item2;
    }

    /// <summary>Gets the book.</summary>
    /// <returns>The book.</returns>
    public T0 Book() {
        // This is a method, not a property, so call sites use Book() with parentheses.
        return this.book;
    }

    /// <summary>Gets the read flag.</summary>
    public T1 isRead {
        get { return this.read; }
    }

    /// <summary>
    /// Returns a string that represents the value of this instance.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
        // Uses a fixed prefix and separator around the two values. A null value appends nothing.
        System.Text.StringBuilder builder = new System.Text.StringBuilder("(too");
        builder.Append(book);
        builder.Append(" tmp ");
        builder.Append(read);
        builder.Append(")");
        return builder.ToString();
    }

    /// <summary>
    /// Returns whether the specified object holds an equal book and flag.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj) {
        ReadEntry<T0, T1> other;
        // The class is sealed, so only a ReadEntry with identical type arguments can be equal.
        // Null returns false.
        ReadEntry<T0, T1> candidate = obj as ReadEntry<T0, T1>;
        if ((object)candidate == null) {
            return false;
        }

        other = candidate;
        // The book is compared before the read flag, with an early return on the first mismatch.
        // The default comparer accepts nulls.
        if (!System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.book, other.book)) return false;
        return System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.read, other.read);
    }

    /// <summary>
    /// Calculates a hash code from the book and the flag.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
        // Multiply-then-add gives the two positions different weights, and overflow wraps
        // silently. Equal entries always produce equal hashes.
        int hash = 1470973512;
        hash = -1521134295 * hash + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(book);
        hash = -1521134295 * hash + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(read);
        return hash;
    }
}
