/// <summary>
/// Immutable pair of a book id and a user id.
/// </summary>
/// <typeparam name="T0">The type of the book id.</typeparam>
/// <typeparam name="T1">The type of the user id.</typeparam>
internal sealed class BookUser<T0, T1> {
    /// <summary>
    /// Hidden from the debugger's variable view so only BookId and UserId are shown.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 bookId;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 userId;

    /// <summary>
    /// Initializes a new instance of <see cref="BookUser{T0,T1}"/>.
    /// </summary>
    /// <param name="item1">The book id.</param>
    /// <param name="item2">The user id.</param>
    [System.Diagnostics.DebuggerHidden]
    public BookUser(T0 item1, T1 item2) {
        // The fields are readonly, so the pair never changes and keeps a stable hash while it is
        // stored as a set element or dictionary key.
        bookId = item1;
        userId = item2;
    }

    /// <summary>Gets the book id.</summary>
    public T0 BookId {
        get { return this.bookId; }
    }

    /// <summary>Gets the user id.</summary>
    public T1 UserId {
        get { return this.userId; }
    }

    /// <summary>
    /// Returns a string that represents the value of this instance.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
        // The text joins the book id and user id with the fixed separator below. A null id appends
        // nothing.
        System.Text.StringBuilder builder = new System.Text.StringBuilder("(");
        builder.Append(bookId);
        builder.Append(", payment!! ");
        builder.Append(userId);
        builder.Append(")");
        return builder.ToString();
    }

    /// <summary>
    /// Returns whether the specified object holds an equal book id and user id.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj) {
        BookUser<T0, T1> other;
        // The class is sealed, so null or any other type returns false.
        BookUser<T0, T1> candidate = obj as BookUser<T0, T1>;
        if ((object)candidate == null) {
            return false;
        }

        other = candidate;
        // The book id is compared before the user id, with an early return on mismatch. The
        // default comparer accepts nulls.
        if (!System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.bookId, other.bookId)) return false;
        return System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.userId, other.userId);
    }

    /// <summary>
    /// Calculates a hash code from the book id and the user id.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
        // The book id's hash is multiplied once more than the user id's, so swapping the ids
        // usually changes the result. Overflow wraps silently.
        int hash = 160886108;
        hash = -1521134295 * hash + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(bookId);
        hash = -1521134295 * hash + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(userId);
        return hash;
    }
}
