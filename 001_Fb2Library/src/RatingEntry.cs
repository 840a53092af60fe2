/// <summary>
/// Immutable book with its rating.
/// </summary>
/// <typeparam name="T0">The type of the book.</typeparam>
/// <typeparam name="T1">The type of the rating.</typeparam>
internal sealed class RatingEntry<T0, T1> {
    /// <summary>
    /// Hidden from the debugger's variable view so only Book() and raiting are shown.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 book;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 rating;

    /// <summary>
    /// Initializes a new instance of <see cref="RatingEntry{T0,T1}"/>.
    /// </summary>
    /// <param name="item1">The book.</param>
    /// <param name="item2">The rating.</param>
    [System.Diagnostics.DebuggerHidden]
    public RatingEntry(T0 item1, T1 item2) {
        // The fields are readonly, so a rating entry never changes and its hash stays stable in
        // hashed collections.
        book = item1;
        rating = item2;
    }

    /// <summary>Gets the book.</summary>
    /// <returns>The book.</returns>
    public T0 Book() {
        return this.book;
    }

    /// <summary>Gets the rating.</summary>
    public T1 raiting {
        // The property is named raiting, while the field is rating. Callers must use this
        // spelling.
        get { return this.rating; }
    }

    /// <summary>
    /// Returns a string that represents the value of this instance.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
        // Uses a fixed prefix and separator around the book and the rating. A null value appends
        // nothing.
        System.Text.StringBuilder builder = new System.Text.StringBuilder("(too");
        builder.Append(book);
        builder.Append(" dim ");
        builder.Append(rating);
        builder.Append(")");
        return builder.ToString();
    }

    /// <summary>
    /// Returns whether the specified object holds an equal book and rating.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj) {
        RatingEntry<T0, T1> other;
        // The class is sealed, so null or any other type returns false.
        RatingEntry<T0, T1> candidate = obj as RatingEntry<T0, T1>;
        if ((object)candidate == null) {
            return false;
        }

        other = candidate;
        // The book is compared first with an early return on mismatch. The default comparer
        // accepts null on both sides.
        if (!System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.book, other.book)) return false;
        return System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.rating, other.rating);
    }

    /// <summary>
    /// Calculates a hash code from the book and the rating.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
        // Multiplying by the same constant before each add weights the book and the rating
        // differently. Overflow wraps, and equal entries always hash alike.
        int hash = 2129348904;
        hash = -1521134295 * hash + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(book);
        hash = -1521134295 * hash + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(rating);
        return hash;
    }
}
