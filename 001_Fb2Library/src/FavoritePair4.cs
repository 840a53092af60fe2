/*
 * Immutable pair of two typed values with value equality: two instances are equal only when both
 * components match under the default equality comparers, and GetHashCode mixes the same two
 * components, so equal pairs hash alike and can serve as dictionary keys or set members. ToString
 * places each value between looked-up text pieces.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class FavoritePair4<T0, T1>
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T0 first;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T1 second;

  [DebuggerHidden]
  public FavoritePair4(T0 first, T1 second)
  {
    this.first = first;
    this.second = second;
  }

  public T0 First
  {
    get
    {
      return this.first;
    }
  }

  public T1 isFavorite
  {
    get
    {
      return this.second;
    }
  }

  [DebuggerHidden]
  public override string ToString()
  {
    return StringTable.ejy(2004156569) + this.first + StringTable.ejy(2004158132) + this.second + StringTable.ejy(2004158265);
  }

  [DebuggerHidden]
  public override bool Equals(object obj)
  {
    // The as-cast yields null for a null argument, for another class, and for the same class with
    // other type arguments, so all three compare unequal.
    FavoritePair4<T0, T1> anonymousType = obj as FavoritePair4<T0, T1>;
    if (anonymousType == null)
      return false;
    if (EqualityComparer<T0>.Default.Equals(this.first, anonymousType.first))
      return EqualityComparer<T1>.Default.Equals(this.second, anonymousType.second);
    return false;
  }

  [DebuggerHidden]
  public override int GetHashCode()
  {
    int num1 = -1120151511;
    // Multiply-and-add makes the hash depend on component order, and a null component adds zero
    // from the default comparer.
    int num2 = -1521134295 * num1 + EqualityComparer<T0>.Default.GetHashCode(this.first);
    return -1521134295 * num2 + EqualityComparer<T1>.Default.GetHashCode(this.second);
  }
}
