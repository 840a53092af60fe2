/// <summary>Immutable book label: book id, tag and label color.</summary>
///  <typeparam name="T0">The type of the book id.</typeparam>
///  <typeparam name="T1">The type of the tag.</typeparam>
///  <typeparam name="T2">The type of the label color.</typeparam>
internal sealed class BookLabel<T0, T1, T2> {
    /// <summary>
    /// Hidden from the debugger's variable view so only the three properties are shown.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 bookId;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 tag;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T2 labelColor;

    /// <summary>Initializes a new instance of <see cref="BookLabel{T0,T1,T2}" />.</summary>
    ///  <param name="item1">The book id.</param>
    ///  <param name="item2">The tag.</param>
    ///  <param name="item3">The label color.</param>
    [System.Diagnostics.DebuggerHidden]
    public BookLabel(T0 item1, T1 item2, T2 item3) {
        // All three fields are readonly, so a label never changes and keeps a stable hash while it
        // is stored in sets or used as a dictionary key.
        bookId = item1;
        tag = item2;
        labelColor = item3;
    }

    /// <summary>Gets the book id.</summary>
    public T0 BookId {
        get { return this.bookId; }
    }

    /// <summary>Gets the tag.</summary>
    public T1 Tag {
        get { return this.tag; }
    }

    /// <summary>Gets the label color.</summary>
    public T2 LabelColor {
        get { return this.labelColor; }
    }

    /// <summary>Returns a string that represents the value of this instance.</summary>
    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
        // The book id, tag and color are joined with the fixed separators below. A null part
        // appends nothing and leaves its slot empty.
        System.Text.StringBuilder builder = new System.Text.StringBuilder("(");
        builder.Append(bookId);
        builder.Append(" ({) ");
        builder.Append(tag);
        builder.Append(" ');' ");
        builder.Append(labelColor);
        builder.Append(")");
        return builder.ToString();
    }

    /// <summary>Returns whether the specified object is a label with equal values.</summary>
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj) {
        BookLabel<T0, T1, T2> other;
        // The class is sealed, so only a label with the same three type arguments can be equal.
        // Null returns false.
        BookLabel<T0, T1, T2> candidate = obj as BookLabel<T0, T1, T2>;
        if ((object)candidate == null) {
            return false;
        }

        other = candidate;
        // The fields are compared in order (book id, tag, color), and the method returns false at
        // the first mismatch. The default comparer accepts nulls.
        if (!System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.bookId, other.bookId)) return false;
        if (!System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.tag, other.tag)) return false;
        return System.Collections.Generic.EqualityComparer<T2>.Default.Equals(this.labelColor, other.labelColor);
    }

    /// <summary>Calculates a hash code from all three values.</summary>
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
        // Each of the three values goes through the same multiply-and-add step, so the book id's
        // hash is multiplied three times, the tag's twice and the color's once. The position of
        // each value therefore matters, and overflow wraps silently.
        int hash = 1465584066;
        hash = -1521134295 * hash + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(bookId);
        hash = -1521134295 * hash + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(tag);
        hash = -1521134295 * hash + System.Collections.Generic.EqualityComparer<T2>.Default.GetHashCode(labelColor);
        return hash;
    }
}
