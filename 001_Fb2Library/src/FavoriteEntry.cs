/// <summary>
/// Immutable book with its favorite flag.
/// </summary>
/// <typeparam name="T0">The type of the book.</typeparam>
/// <typeparam name="T1">The type of the flag.</typeparam>
internal sealed class FavoriteEntry<T0, T1> {
    /// <summary>
    /// Hidden from the debugger's variable view so only Book() and isFavorite are shown.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 book;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 favorite;

    /// <summary>
    /// Initializes a new instance of <see cref="FavoriteEntry{T0,T1}"/>.
    /// </summary>
    /// <param name="item1">The book.</param>
    /// <param name="item2">The favorite flag.</param>
    [System.Diagnostics.DebuggerHidden]
    public FavoriteEntry(T0 item1, T1 item2) {
        // The fields are readonly, so the entry never changes after construction and its hash
        // stays stable in sets and dictionaries.
        book = item1;
        favorite = item2;
    }

    /// <summary>Gets the book.</summary>
    /// <returns>The book.</returns>
    public T0 Book() {
        // This is a method rather than a property, so callers write Book() with parentheses.
        return this.book;
    }

    /// <summary>Gets the favorite flag.</summary>
    public T1 isFavorite {
        get { return this.favorite; }
    }

    /// <summary>
    /// Returns a string that represents the value of this instance.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
        // The text begins with this fixed prefix and puts the fixed separator below between the
        // book and the flag. A null part appends nothing.
        System.Text.StringBuilder builder = new System.Text.StringBuilder("(und");
        builder.Append(book);
        builder.Append(" unk ");
        builder.Append(favorite);
        builder.Append(")");
        return builder.ToString();
    }

    /// <summary>
    /// Returns whether the specified object holds an equal book and flag.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj) {
        FavoriteEntry<T0, T1> other;
        // The class is sealed, so a null argument or any other type returns false, even another
        // type holding the same values.
        FavoriteEntry<T0, T1> candidate = obj as FavoriteEntry<T0, T1>;
        if ((object)candidate == null) {
            return false;
        }

        other = candidate;
        // The default comparer handles a null book or flag without throwing. Two nulls count as
        // equal.
        if (!System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.book, other.book)) return false;
        return System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.favorite, other.favorite);
    }

    /// <summary>
    /// Calculates a hash code from the book and the flag.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
        // The book's hash is weighted by one more multiplication than the flag's. Overflow wraps
        // in the unchecked context, and equal entries always hash alike.
        int hash = -2004395181;
        hash = -1521134295 * hash + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(book);
        hash = -1521134295 * hash + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(favorite);
        return hash;
    }
}
