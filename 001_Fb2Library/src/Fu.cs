/*
 * Defines fourteen immutable generic pair types. Each holds two values that are set once in its
 * constructor, and the types differ in their member names, hash seeds and the text keys used by
 * ToString. Every type gives value equality: two instances are equal only when they are the same
 * closed type and both components match under EqualityComparer<T>.Default. GetHashCode mixes the
 * same two components, so equal instances hash alike. ToString wraps the two values in three
 * pieces of text looked up from StringTable.ejy, so the visible format depends on that table.
 * Instances share no state and need no particular order of calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

/// <summary>
/// Holds a first and a second value, read through First and Second. Neither field can be reassigned
/// after construction, so Equals and GetHashCode stay stable as long as the contained values do not
/// change internally.
/// </summary>
sealed class PairOne<T0, T1>
{
    /// <summary>
    /// Both backing fields are hidden from the debugger's variable windows, while the public
    /// getters still show the values there.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T0 m_first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T1 m_second;
    /// <summary>
    /// DebuggerHidden makes the debugger step over this constructor. The arguments are stored as
    /// given with no null check, so reference-type components may be null.
    /// </summary>
    [DebuggerHidden]
    public PairOne(T0 a, T1 b)
    {
        m_first = a;
        m_second = b;
    }
    public T0 First
    {
        get { return m_first; }
    }
    public T1 Second
    {
        get { return m_second; }
    }
    [DebuggerHidden]
    public override string ToString()
    {
        // Produces prefix, first value, separator, second value and suffix in that order.
        // StringBuilder.Append(object) writes nothing for null, so a null component leaves only
        // the surrounding pieces of text.
        var sb = new System.Text.StringBuilder(StringTable.ejy(2004157633)); sb.Append(m_first); sb.Append(StringTable.ejy(2004157592)); sb.Append(m_second); sb.Append(StringTable.ejy(2004158265));
        return sb.ToString();
    }
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        // The as cast gives null both for a null argument and for any other type, including a
        // PairOne with different type arguments, so all of those compare unequal.
        var f = obj as PairOne<T0, T1>;
        // The default comparers treat two nulls as equal and use IEquatable<T> when the component
        // type provides it. The && short-circuits, so the second component is compared only when
        // the first ones match.
        return f != null && EqualityComparer<T0>.Default.Equals(m_first, f.m_first) && EqualityComparer<T1>.Default.Equals(m_second, f.m_second);
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // The unchecked block makes the multiplications wrap on overflow instead of throwing, even
        // in a build that turns on overflow checking.
        unchecked
        {
            // Starts from a per-class seed. After the two steps the result is c*c*seed + c*h0 + h1
            // (wrapped to 32 bits), where c = -1521134295 and h0 and h1 are the component hashes.
            var hashCode = -672336108;
            // A null component contributes 0 through the default comparer. Because h0 is
            // multiplied by c and h1 is not, swapping the values normally changes the hash: h0=1,
            // h1=0 gives c*c*seed + c, while h0=0, h1=1 gives c*c*seed + 1.
            hashCode = -1521134295 * hashCode + EqualityComparer<T0>.Default.GetHashCode(m_first);
            hashCode = -1521134295 * hashCode + EqualityComparer<T1>.Default.GetHashCode(m_second);
            return hashCode;
        }
    }
}
/// <summary>
/// Same shape as PairOne, but the first value is read through the GetFirst() method instead of a
/// property. Its seed and text keys differ, so a PairOne and a PairTwo with equal contents still
/// compare unequal and usually hash differently.
/// </summary>
sealed class PairTwo<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T0 m_first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T1 m_second;
    [DebuggerHidden]
    public PairTwo(T0 a, T1 b)
    {
        m_first = a;
        m_second = b;
    }
    public T0 GetFirst()
    {
        return m_first;
    }
    public T1 Second
    {
        get { return m_second; }
    }
    [DebuggerHidden]
    public override string ToString()
    {
        // Only the first two lookup keys differ from PairOne. The closing key passed to
        // StringTable.ejy is the same in all fourteen types.
        var sb = new System.Text.StringBuilder(StringTable.ejy(2004157769)); sb.Append(m_first); sb.Append(StringTable.ejy(2004158402)); sb.Append(m_second); sb.Append(StringTable.ejy(2004158265));
        return sb.ToString();
    }
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        // Matching on the exact sealed closed type keeps Equals symmetric, because a PairTwo can
        // never equal an instance of another pair type.
        var f = obj as PairTwo<T0, T1>;
        return f != null && EqualityComparer<T0>.Default.Equals(m_first, f.m_first) && EqualityComparer<T1>.Default.Equals(m_second, f.m_second);
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        unchecked
        {
            // This per-type seed only spreads hashes between the types. Changing it alters every
            // hash this type produces but never affects equality.
            var hashCode = -1032385438;
            hashCode = -1521134295 * hashCode + EqualityComparer<T0>.Default.GetHashCode(m_first);
            hashCode = -1521134295 * hashCode + EqualityComparer<T1>.Default.GetHashCode(m_second);
            return hashCode;
        }
    }
}
/// <summary>
/// Pairs a first value read through GetFirst() with a second value exposed as isNotExists.
/// Equality, hashing and formatting follow the same scheme as PairOne.
/// </summary>
sealed class PairThree<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T0 m_first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T1 m_second;
    [DebuggerHidden]
    public PairThree(T0 a, T1 b)
    {
        m_first = a;
        m_second = b;
    }
    public T0 GetFirst()
    {
        return m_first;
    }
    public T1 isNotExists
    {
        get { return m_second; }
    }
    [DebuggerHidden]
    public override string ToString()
    {
        var sb = new System.Text.StringBuilder(StringTable.ejy(2004157873)); sb.Append(m_first); sb.Append(StringTable.ejy(2004158015)); sb.Append(m_second); sb.Append(StringTable.ejy(2004158265));
        return sb.ToString();
    }
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        var f = obj as PairThree<T0, T1>;
        // Two PairThree instances with a null first value and equal second values are equal, since
        // the default comparer matches null with null.
        return f != null && EqualityComparer<T0>.Default.Equals(m_first, f.m_first) && EqualityComparer<T1>.Default.Equals(m_second, f.m_second);
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = 235950886;
            hashCode = -1521134295 * hashCode + EqualityComparer<T0>.Default.GetHashCode(m_first);
            hashCode = -1521134295 * hashCode + EqualityComparer<T1>.Default.GetHashCode(m_second);
            return hashCode;
        }
    }
}
/// <summary>
/// Exposes the first value through GetFirst() and the second through Second. It has its own seed
/// and text keys but otherwise matches PairTwo.
/// </summary>
sealed class PairFour<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T0 m_first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T1 m_second;
    [DebuggerHidden]
    public PairFour(T0 a, T1 b)
    {
        m_first = a;
        m_second = b;
    }
    public T0 GetFirst()
    {
        return m_first;
    }
    public T1 Second
    {
        get { return m_second; }
    }
    [DebuggerHidden]
    public override string ToString()
    {
        var sb = new System.Text.StringBuilder(StringTable.ejy(2004157300)); sb.Append(m_first); sb.Append(StringTable.ejy(2004157279)); sb.Append(m_second); sb.Append(StringTable.ejy(2004158265));
        return sb.ToString();
    }
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        var f = obj as PairFour<T0, T1>;
        // Equals depends on both components, so a pair used as a dictionary key must keep
        // components whose own equality does not change while it is stored.
        return f != null && EqualityComparer<T0>.Default.Equals(m_first, f.m_first) && EqualityComparer<T1>.Default.Equals(m_second, f.m_second);
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = 45025765;
            // If a component is a mutable reference type whose own hash changes, this hash changes
            // too. Such a pair should not be mutated while it sits in a Dictionary or HashSet.
            hashCode = -1521134295 * hashCode + EqualityComparer<T0>.Default.GetHashCode(m_first);
            hashCode = -1521134295 * hashCode + EqualityComparer<T1>.Default.GetHashCode(m_second);
            return hashCode;
        }
    }
}
/// <summary>
/// Uses First and Second like PairOne and even the same opening text key, but its separator key and
/// seed differ, so its text and hash still differ from a PairOne holding the same values.
/// </summary>
sealed class PairFive<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T0 m_first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T1 m_second;
    [DebuggerHidden]
    public PairFive(T0 a, T1 b)
    {
        m_first = a;
        m_second = b;
    }
    public T0 First
    {
        get { return m_first; }
    }
    public T1 Second
    {
        get { return m_second; }
    }
    [DebuggerHidden]
    public override string ToString()
    {
        var sb = new System.Text.StringBuilder(StringTable.ejy(2004157633)); sb.Append(m_first); sb.Append(StringTable.ejy(2004157345)); sb.Append(m_second); sb.Append(StringTable.ejy(2004158265));
        return sb.ToString();
    }
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        var f = obj as PairFive<T0, T1>;
        return f != null && EqualityComparer<T0>.Default.Equals(m_first, f.m_first) && EqualityComparer<T1>.Default.Equals(m_second, f.m_second);
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = 189114731;
            hashCode = -1521134295 * hashCode + EqualityComparer<T0>.Default.GetHashCode(m_first);
            hashCode = -1521134295 * hashCode + EqualityComparer<T1>.Default.GetHashCode(m_second);
            return hashCode;
        }
    }
}
/// <summary>
/// Exposes the first value through GetFirst() and the second as isRead. Both are plain reads of the
/// stored fields.
/// </summary>
sealed class PairSix<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T0 m_first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T1 m_second;
    [DebuggerHidden]
    public PairSix(T0 a, T1 b)
    {
        m_first = a;
        m_second = b;
    }
    public T0 GetFirst()
    {
        return m_first;
    }
    public T1 isRead
    {
        get { return m_second; }
    }
    [DebuggerHidden]
    public override string ToString()
    {
        var sb = new System.Text.StringBuilder(StringTable.ejy(2004157849)); sb.Append(m_first); sb.Append(StringTable.ejy(2004158078)); sb.Append(m_second); sb.Append(StringTable.ejy(2004158265));
        return sb.ToString();
    }
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        var f = obj as PairSix<T0, T1>;
        return f != null && EqualityComparer<T0>.Default.Equals(m_first, f.m_first) && EqualityComparer<T1>.Default.Equals(m_second, f.m_second);
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = -1765135030;
            // Equal PairSix instances always produce equal hashes, because Equals and GetHashCode
            // use the same default comparers on the same two fields.
            hashCode = -1521134295 * hashCode + EqualityComparer<T0>.Default.GetHashCode(m_first);
            hashCode = -1521134295 * hashCode + EqualityComparer<T1>.Default.GetHashCode(m_second);
            return hashCode;
        }
    }
}
/// <summary>
/// The first value is read as FilePath and the second as Extension. The class does not check or
/// parse either one, so any values, including null, are kept as passed.
/// </summary>
sealed class PairSeven<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T0 m_first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T1 m_second;
    [DebuggerHidden]
    public PairSeven(T0 a, T1 b)
    {
        m_first = a;
        m_second = b;
    }
    public T0 FilePath
    {
        get { return m_first; }
    }
    public T1 Extension
    {
        get { return m_second; }
    }
    [DebuggerHidden]
    public override string ToString()
    {
        var sb = new System.Text.StringBuilder(StringTable.ejy(2004157481)); sb.Append(m_first); sb.Append(StringTable.ejy(2004157445)); sb.Append(m_second); sb.Append(StringTable.ejy(2004158265));
        return sb.ToString();
    }
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        // Path-like strings are compared with the default string comparer, which is ordinal and
        // case-sensitive. Values that differ only in case therefore make unequal pairs.
        var f = obj as PairSeven<T0, T1>;
        return f != null && EqualityComparer<T0>.Default.Equals(m_first, f.m_first) && EqualityComparer<T1>.Default.Equals(m_second, f.m_second);
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = -580801533;
            hashCode = -1521134295 * hashCode + EqualityComparer<T0>.Default.GetHashCode(m_first);
            hashCode = -1521134295 * hashCode + EqualityComparer<T1>.Default.GetHashCode(m_second);
            return hashCode;
        }
    }
}
/// <summary>
/// A plain pair with First and Second and its own seed and text keys. It behaves like PairOne apart
/// from its formatting and hash values.
/// </summary>
sealed class PairEight<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T0 m_first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T1 m_second;
    [DebuggerHidden]
    public PairEight(T0 a, T1 b)
    {
        m_first = a;
        m_second = b;
    }
    public T0 First
    {
        get { return m_first; }
    }
    public T1 Second
    {
        get { return m_second; }
    }
    [DebuggerHidden]
    public override string ToString()
    {
        var sb = new System.Text.StringBuilder(StringTable.ejy(2004157415)); sb.Append(m_first); sb.Append(StringTable.ejy(2004157416)); sb.Append(m_second); sb.Append(StringTable.ejy(2004158265));
        return sb.ToString();
    }
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        var f = obj as PairEight<T0, T1>;
        return f != null && EqualityComparer<T0>.Default.Equals(m_first, f.m_first) && EqualityComparer<T1>.Default.Equals(m_second, f.m_second);
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = -1518259175;
            hashCode = -1521134295 * hashCode + EqualityComparer<T0>.Default.GetHashCode(m_first);
            hashCode = -1521134295 * hashCode + EqualityComparer<T1>.Default.GetHashCode(m_second);
            return hashCode;
        }
    }
}
/// <summary>
/// Exposes the first value through GetFirst() and the second as isFavorite. Equality and hashing
/// follow the shared scheme with this type's own seed.
/// </summary>
sealed class PairNine<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T0 m_first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T1 m_second;
    [DebuggerHidden]
    public PairNine(T0 a, T1 b)
    {
        m_first = a;
        m_second = b;
    }
    public T0 GetFirst()
    {
        return m_first;
    }
    public T1 isFavorite
    {
        get { return m_second; }
    }
    [DebuggerHidden]
    public override string ToString()
    {
        var sb = new System.Text.StringBuilder(StringTable.ejy(2004157889)); sb.Append(m_first); sb.Append(StringTable.ejy(2004158132)); sb.Append(m_second); sb.Append(StringTable.ejy(2004158265));
        return sb.ToString();
    }
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        var f = obj as PairNine<T0, T1>;
        return f != null && EqualityComparer<T0>.Default.Equals(m_first, f.m_first) && EqualityComparer<T1>.Default.Equals(m_second, f.m_second);
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = 1151932849;
            hashCode = -1521134295 * hashCode + EqualityComparer<T0>.Default.GetHashCode(m_first);
            hashCode = -1521134295 * hashCode + EqualityComparer<T1>.Default.GetHashCode(m_second);
            return hashCode;
        }
    }
}
/// <summary>
/// ReleaseNotesLink and Links are plain getters over the two stored values. No link is checked or
/// normalized here.
/// </summary>
sealed class PairTen<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T0 m_first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T1 m_second;
    [DebuggerHidden]
    public PairTen(T0 a, T1 b)
    {
        m_first = a;
        m_second = b;
    }
    public T0 ReleaseNotesLink
    {
        get { return m_first; }
    }
    public T1 Links
    {
        get { return m_second; }
    }
    [DebuggerHidden]
    public override string ToString()
    {
        var sb = new System.Text.StringBuilder(StringTable.ejy(2004157362)); sb.Append(m_first); sb.Append(StringTable.ejy(2004157334)); sb.Append(m_second); sb.Append(StringTable.ejy(2004158265));
        return sb.ToString();
    }
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        var f = obj as PairTen<T0, T1>;
        return f != null && EqualityComparer<T0>.Default.Equals(m_first, f.m_first) && EqualityComparer<T1>.Default.Equals(m_second, f.m_second);
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = 516314640;
            // For a reference-type component this calls its own GetHashCode, so a collection
            // stored as Links usually hashes by reference unless that type overrides it.
            hashCode = -1521134295 * hashCode + EqualityComparer<T0>.Default.GetHashCode(m_first);
            hashCode = -1521134295 * hashCode + EqualityComparer<T1>.Default.GetHashCode(m_second);
            return hashCode;
        }
    }
}
/// <summary>
/// Exposes the first value through First and the second as isToRead. Formatting uses its own
/// opening and separator keys.
/// </summary>
sealed class PairEleven<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T0 m_first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T1 m_second;
    [DebuggerHidden]
    public PairEleven(T0 a, T1 b)
    {
        m_first = a;
        m_second = b;
    }
    public T0 First
    {
        get { return m_first; }
    }
    public T1 isToRead
    {
        get { return m_second; }
    }
    [DebuggerHidden]
    public override string ToString()
    {
        var sb = new System.Text.StringBuilder(StringTable.ejy(2004157470)); sb.Append(m_first); sb.Append(StringTable.ejy(2004158198)); sb.Append(m_second); sb.Append(StringTable.ejy(2004158265));
        return sb.ToString();
    }
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        var f = obj as PairEleven<T0, T1>;
        return f != null && EqualityComparer<T0>.Default.Equals(m_first, f.m_first) && EqualityComparer<T1>.Default.Equals(m_second, f.m_second);
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = 1288166214;
            hashCode = -1521134295 * hashCode + EqualityComparer<T0>.Default.GetHashCode(m_first);
            hashCode = -1521134295 * hashCode + EqualityComparer<T1>.Default.GetHashCode(m_second);
            return hashCode;
        }
    }
}
/// <summary>
/// Exposes the first value through GetFirst() and the second through Second. Only the seed and text
/// keys separate it from PairFour.
/// </summary>
sealed class PairTwelve<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T0 m_first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T1 m_second;
    [DebuggerHidden]
    public PairTwelve(T0 a, T1 b)
    {
        m_first = a;
        m_second = b;
    }
    public T0 GetFirst()
    {
        return m_first;
    }
    public T1 Second
    {
        get { return m_second; }
    }
    [DebuggerHidden]
    public override string ToString()
    {
        var sb = new System.Text.StringBuilder(StringTable.ejy(2004157434)); sb.Append(m_first); sb.Append(StringTable.ejy(2004158303)); sb.Append(m_second); sb.Append(StringTable.ejy(2004158265));
        return sb.ToString();
    }
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        var f = obj as PairTwelve<T0, T1>;
        return f != null && EqualityComparer<T0>.Default.Equals(m_first, f.m_first) && EqualityComparer<T1>.Default.Equals(m_second, f.m_second);
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = -1210406562;
            hashCode = -1521134295 * hashCode + EqualityComparer<T0>.Default.GetHashCode(m_first);
            hashCode = -1521134295 * hashCode + EqualityComparer<T1>.Default.GetHashCode(m_second);
            return hashCode;
        }
    }
}
/// <summary>
/// Exposes the first value through First and the second as raiting. Equality, hashing and ToString
/// follow the shared scheme.
/// </summary>
sealed class PairThirteen<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T0 m_first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T1 m_second;
    [DebuggerHidden]
    public PairThirteen(T0 a, T1 b)
    {
        m_first = a;
        m_second = b;
    }
    public T0 First
    {
        get { return m_first; }
    }
    public T1 raiting
    {
        get { return m_second; }
    }
    [DebuggerHidden]
    public override string ToString()
    {
        var sb = new System.Text.StringBuilder(StringTable.ejy(2004157510)); sb.Append(m_first); sb.Append(StringTable.ejy(2004157738)); sb.Append(m_second); sb.Append(StringTable.ejy(2004158265));
        return sb.ToString();
    }
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        var f = obj as PairThirteen<T0, T1>;
        return f != null && EqualityComparer<T0>.Default.Equals(m_first, f.m_first) && EqualityComparer<T1>.Default.Equals(m_second, f.m_second);
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        unchecked
        {
            // With a component type such as double, the default comparer's Equals treats NaN as
            // equal to NaN. Two pairs holding NaN therefore compare equal and hash alike.
            var hashCode = 1291427085;
            hashCode = -1521134295 * hashCode + EqualityComparer<T0>.Default.GetHashCode(m_first);
            hashCode = -1521134295 * hashCode + EqualityComparer<T1>.Default.GetHashCode(m_second);
            return hashCode;
        }
    }
}
/// <summary>
/// The last pair type: GetFirst() and Second, with its own seed and text keys. Like every type
/// here, it equals only another PairFourteen with matching components.
/// </summary>
sealed class PairFourteen<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T0 m_first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T1 m_second;
    [DebuggerHidden]
    public PairFourteen(T0 a, T1 b)
    {
        m_first = a;
        m_second = b;
    }
    public T0 GetFirst()
    {
        return m_first;
    }
    public T1 Second
    {
        get { return m_second; }
    }
    [DebuggerHidden]
    public override string ToString()
    {
        var sb = new System.Text.StringBuilder(StringTable.ejy(2004156962)); sb.Append(m_first); sb.Append(StringTable.ejy(2004158344)); sb.Append(m_second); sb.Append(StringTable.ejy(2004158265));
        return sb.ToString();
    }
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        var f = obj as PairFourteen<T0, T1>;
        return f != null && EqualityComparer<T0>.Default.Equals(m_first, f.m_first) && EqualityComparer<T1>.Default.Equals(m_second, f.m_second);
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = -394853148;
            hashCode = -1521134295 * hashCode + EqualityComparer<T0>.Default.GetHashCode(m_first);
            // The second component is added last without a further multiplication, so it affects
            // only the low-order contribution of the combined hash.
            hashCode = -1521134295 * hashCode + EqualityComparer<T1>.Default.GetHashCode(m_second);
            return hashCode;
        }
    }
}
