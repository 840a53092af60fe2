/*
 * Immutable two-value pair compared by value: Equals checks first then second with the default
 * comparers, and GetHashCode combines the same two components, keeping hashing consistent with
 * equality. The first value is exposed through the GetFirst method rather than a property, and
 * ToString embeds both values between looked-up text pieces.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class ItemPair<T0, T1>
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T0 first;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T1 second;

  [DebuggerHidden]
  public ItemPair(T0 first, T1 second)
  {
    this.first = first;
    this.second = second;
  }

  public T0 GetFirst()
  {
    return this.first;
  }

  public T1 Second
  {
    get
    {
      return this.second;
    }
  }

  [DebuggerHidden]
  public override string ToString()
  {
    return StringTable.ejy(2004157889) + this.first + StringTable.ejy(2004158402) + this.second + StringTable.ejy(2004158265);
  }

  [DebuggerHidden]
  public override bool Equals(object obj)
  {
    // A null argument, an unrelated object or an instance with other type arguments all fail this
    // cast and give false.
    ItemPair<T0, T1> anonymousType = obj as ItemPair<T0, T1>;
    if (anonymousType == null)
      return false;
    if (EqualityComparer<T0>.Default.Equals(this.first, anonymousType.first))
      return EqualityComparer<T1>.Default.Equals(this.second, anonymousType.second);
    return false;
  }

  [DebuggerHidden]
  public override int GetHashCode()
  {
    int num1 = 1093261376;
    // Each step multiplies the running value and adds a component hash, so swapped components
    // usually hash differently.
    int num2 = -1521134295 * num1 + EqualityComparer<T0>.Default.GetHashCode(this.first);
    return -1521134295 * num2 + EqualityComparer<T1>.Default.GetHashCode(this.second);
  }
}
