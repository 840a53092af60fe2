/// <summary>
/// Immutable book with its to-read flag.
/// </summary>
/// <typeparam name="T0">The type of the book.</typeparam>
/// <typeparam name="T1">The type of the flag.</typeparam>
internal sealed class ToReadEntry<T0, T1> {
    /// <summary>
    /// Hidden from the debugger's variable view so only Book() and isToRead are shown.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 book;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 toRead;

    /// <summary>
    /// Initializes a new instance of <see cref="ToReadEntry{T0,T1}"/>.
    /// </summary>
    /// <param name="item1">The book.</param>
    /// <param name="item2">The to-read flag.</param>
    [System.Diagnostics.DebuggerHidden]
    public ToReadEntry(T0 item1, T1 item2) {
        // The fields are readonly, so the entry cannot change after construction and its hash
        // stays stable while it is stored in sets.
        book = item1;
        toRead = item2;
    }

    /// <summary>Gets the book.</summary>
    /// <returns>The book.</returns>
    public T0 Book() {
        // This is a method rather than a property, so callers use Book() with parentheses.
        return this.book;
    }

    /// <summary>Gets the to-read flag.</summary>
    public T1 isToRead {
        get { return this.toRead; }
    }

    /// <summary>
    /// Returns a string that represents the value of this instance.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
        // Uses a fixed prefix and separator around the book and the flag. A null value appends
        // nothing.
        System.Text.StringBuilder builder = new System.Text.StringBuilder("(wan");
        builder.Append(book);
        builder.Append(" camp ");
        builder.Append(toRead);
        builder.Append(")");
        return builder.ToString();
    }

    /// <summary>
    /// Returns whether the specified object holds an equal book and flag.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj) {
        ToReadEntry<T0, T1> other;
        // The class is sealed, so null or any other type returns false, including other entry
        // types with the same values.
        ToReadEntry<T0, T1> candidate = obj as ToReadEntry<T0, T1>;
        if ((object)candidate == null) {
            return false;
        }

        other = candidate;
        // The default comparer treats two null books as equal and never throws on null.
        if (!System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.book, other.book)) return false;
        return System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.toRead, other.toRead);
    }

    /// <summary>
    /// Calculates a hash code from the book and the flag.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
        // The book's hash is multiplied once more than the flag's, so the order of the values
        // matters. Overflow wraps silently.
        int hash = -934477358;
        hash = -1521134295 * hash + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(book);
        hash = -1521134295 * hash + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(toRead);
        return hash;
    }
}
