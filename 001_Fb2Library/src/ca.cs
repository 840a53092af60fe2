/*
 * Defines small immutable generic containers that each hold two read-only values with value-based
 * equality, hashing and a text form, plus three WPF helpers: a drag source that packs the dragged
 * items into the drag data, visual-state utilities, and a listener that reaches its event source
 * only through a weak reference. All the two-value types follow one scheme. The constructor stores
 * both values, the accessors return them, and Equals compares both through the default equality
 * comparers. GetHashCode folds both hashes into a seed specific to each type, and ToString joins
 * the values with text fragments fetched from StringTable.ejy. The listener does nothing useful
 * until its callbacks are assigned.
 */
#pragma warning disable 1591

using System.Linq;
using System.Windows;
using Fb2Library.Controls.DragDrop;

/// <summary>
/// Holds two values fixed at construction, with the first read through GetFirst and the second
/// through the property raiting. Because neither field can change, the hash stays stable for as
/// long as the held values' own hashes do.
/// </summary>
internal sealed class Couple2<T0, T1>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 first;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 second;
    
    [System.Diagnostics.DebuggerHidden]
    public Couple2(T0 first, T1 second)
    {
        this.first = first;
        this.second = second;
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public T0 GetFirst()
    {
        return this.first;
    }
    
    public T1 raiting
    {
        get
        {
            return this.second;
        }
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        // Builds the text as opening fragment, first value, separator fragment, second value,
        // closing fragment; StringBuilder.Append of a null object appends nothing, so a null
        // component leaves its slot empty.
        System.Text.StringBuilder builder = new System.Text.StringBuilder(StringTable.ejy(2004158146));
        builder.Append(this.first);
        builder.Append(StringTable.ejy(2004157738));
        builder.Append(this.second);
        builder.Append(StringTable.ejy(2004158265));
        return builder.ToString();
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        // The as-cast yields null both for a null argument and for any object that is not a
        // Couple2 with the same type arguments, so Equals is false in those cases; equality never
        // crosses into the other pair types here even when they hold the same values.
        Couple2<T0, T1> anon = obj as Couple2<T0, T1>;
        // EqualityComparer Default treats two nulls as equal and uses IEquatable<T> when a
        // component type implements it, so equality follows each component type's own rules.
        return ((((anon) != (null) && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.first, anon.first)) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.second, anon.second)));
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // Worked trace with multiplier M = -1521134295, seed S and component hashes a and b: h =
        // M*S + a, then h = M*h + b, giving M*M*S + M*a + b. Swapping the components changes the
        // result by (M - 1)*(a - b), so (1,2) and (2,1) hash apart. A null component contributes
        // 0, and equal objects always hash alike because the same comparers serve Equals.
        int hashCode = 813531206;
        hashCode = ((-1521134295 * hashCode) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(this.first));
        hashCode = ((-1521134295 * hashCode) + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(this.second));
        return hashCode;
    }
}

/// <summary>
/// Holds a left and a right value, read through GetLeft and the property isToRead. Its hashing seed
/// differs from the other types, so equal-valued instances of different pair types usually land in
/// different buckets.
/// </summary>
internal sealed class Duplet<T0, T1>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 left;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 right;
    
    [System.Diagnostics.DebuggerHidden]
    public Duplet(T0 left, T1 right)
    {
        this.left = left;
        this.right = right;
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public T0 GetLeft()
    {
        return this.left;
    }
    
    public T1 isToRead
    {
        get
        {
            return this.right;
        }
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        // Uses its own opening and separator fragments but the closing fragment shared by every
        // type in this file, so the texts of different pair types differ only in how they start
        // and separate.
        System.Text.StringBuilder builder = new System.Text.StringBuilder(StringTable.ejy(2004158094));
        builder.Append(this.left);
        builder.Append(StringTable.ejy(2004158198));
        builder.Append(this.right);
        builder.Append(StringTable.ejy(2004158265));
        return builder.ToString();
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        Duplet<T0, T1> anon = obj as Duplet<T0, T1>;
        // Short-circuit order matters: the null check runs first, so anon.left and anon.right are
        // read only once the cast has succeeded.
        return ((((anon) != (null) && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.left, anon.left)) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.right, anon.right)));
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        int hashCode = 1682149037;
        hashCode = ((-1521134295 * hashCode) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(this.left));
        hashCode = ((-1521134295 * hashCode) + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(this.right));
        return hashCode;
    }
}

/// <summary>
/// Exposes both values as plain properties, First and Second, and is otherwise identical in
/// behaviour to the other pairs.
/// </summary>
internal sealed class Twin<T0, T1>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 first;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 second;
    
    [System.Diagnostics.DebuggerHidden]
    public Twin(T0 first, T1 second)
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
    
    public T1 Second
    {
        get
        {
            return this.second;
        }
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder(StringTable.ejy(2004157633));
        builder.Append(this.first);
        builder.Append(StringTable.ejy(2004157651));
        builder.Append(this.second);
        builder.Append(StringTable.ejy(2004158265));
        return builder.ToString();
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        Twin<T0, T1> anon = obj as Twin<T0, T1>;
        // Both components must match; a Twin with an equal first value but a different second
        // value is unequal, and its hash will usually differ too.
        return ((((anon) != (null) && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.first, anon.first)) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.second, anon.second)));
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // Same fold as the other pairs, starting from this type's own seed.
        int hashCode = -1873398317;
        hashCode = ((-1521134295 * hashCode) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(this.first));
        hashCode = ((-1521134295 * hashCode) + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(this.second));
        return hashCode;
    }
}

/// <summary>
/// Stores a head, read through GetHead, and a tail, read through the Tail property; both are
/// readonly and set once by the constructor.
/// </summary>
internal sealed class Dyad<T0, T1>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 head;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 tail;
    
    [System.Diagnostics.DebuggerHidden]
    public Dyad(T0 head, T1 tail)
    {
        this.head = head;
        this.tail = tail;
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public T0 GetHead()
    {
        return this.head;
    }
    
    public T1 Tail
    {
        get
        {
            return this.tail;
        }
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder(StringTable.ejy(2004157753));
        builder.Append(this.head);
        builder.Append(StringTable.ejy(2004158303));
        builder.Append(this.tail);
        builder.Append(StringTable.ejy(2004158265));
        return builder.ToString();
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        Dyad<T0, T1> anon = obj as Dyad<T0, T1>;
        // Component comparison is per type argument, so for reference types without an Equals
        // override the head and the tail compare by reference.
        return ((((anon) != (null) && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.head, anon.head)) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.tail, anon.tail)));
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        int hashCode = -379952539;
        hashCode = ((-1521134295 * hashCode) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(this.head));
        hashCode = ((-1521134295 * hashCode) + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(this.tail));
        return hashCode;
    }
}

/// <summary>
/// Stores a key and a value as a single immutable unit, so the whole pair can itself be a
/// dictionary key or a set element.
/// </summary>
internal sealed class Match2<T0, T1>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 key;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 value;
    
    [System.Diagnostics.DebuggerHidden]
    public Match2(T0 key, T1 value)
    {
        this.key = key;
        this.value = value;
    }
    
    public T0 Key
    {
        get
        {
            return this.key;
        }
    }
    
    public T1 Value
    {
        get
        {
            return this.value;
        }
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder(StringTable.ejy(2004157199));
        builder.Append(this.key);
        builder.Append(StringTable.ejy(2004158222));
        builder.Append(this.value);
        builder.Append(StringTable.ejy(2004158265));
        return builder.ToString();
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        Match2<T0, T1> anon = obj as Match2<T0, T1>;
        // Two Match2 instances are equal only when both the key and the value are equal; comparing
        // keys alone is not enough here.
        return ((((anon) != (null) && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.key, anon.key)) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.value, anon.value)));
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        int hashCode = -1320131001;
        hashCode = ((-1521134295 * hashCode) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(this.key));
        hashCode = ((-1521134295 * hashCode) + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(this.value));
        return hashCode;
    }
}

/// <summary>
/// Stores an origin, read through GetOrigin, and a target, read through the Target property;
/// neither is checked for null.
/// </summary>
internal sealed class Tandem<T0, T1>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 origin;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 target;
    
    [System.Diagnostics.DebuggerHidden]
    public Tandem(T0 origin, T1 target)
    {
        this.origin = origin;
        this.target = target;
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public T0 GetOrigin()
    {
        return this.origin;
    }
    
    public T1 Target
    {
        get
        {
            return this.target;
        }
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder(StringTable.ejy(2004157793));
        builder.Append(this.origin);
        builder.Append(StringTable.ejy(2004158344));
        builder.Append(this.target);
        builder.Append(StringTable.ejy(2004158265));
        return builder.ToString();
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        Tandem<T0, T1> anon = obj as Tandem<T0, T1>;
        // Matches the hashing below, since both use EqualityComparer Default for each component.
        return ((((anon) != (null) && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.origin, anon.origin)) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.target, anon.target)));
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        int hashCode = -1124071676;
        hashCode = ((-1521134295 * hashCode) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(this.origin));
        hashCode = ((-1521134295 * hashCode) + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(this.target));
        return hashCode;
    }
}

/// <summary>
/// Stores a start and an end of independent types; the constructor does not compare or order them,
/// so an end before the start is accepted as given.
/// </summary>
internal sealed class Span<T0, T1>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 start;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 end;
    
    [System.Diagnostics.DebuggerHidden]
    public Span(T0 start, T1 end)
    {
        this.start = start;
        this.end = end;
    }
    
    public T0 Start
    {
        get
        {
            return this.start;
        }
    }
    
    public T1 End
    {
        get
        {
            return this.end;
        }
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder(StringTable.ejy(2004157201));
        builder.Append(this.start);
        builder.Append(StringTable.ejy(2004157282));
        builder.Append(this.end);
        builder.Append(StringTable.ejy(2004158265));
        return builder.ToString();
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        Span<T0, T1> anon = obj as Span<T0, T1>;
        // Equality is positional, so Span(1,2) and Span(2,1) are unequal even though they hold the
        // same two values.
        return ((((anon) != (null) && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.start, anon.start)) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.end, anon.end)));
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        int hashCode = 192127504;
        hashCode = ((-1521134295 * hashCode) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(this.start));
        hashCode = ((-1521134295 * hashCode) + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(this.end));
        return hashCode;
    }
}

/// <summary>
/// Drag source that accepts every drag and puts the selected items into the drag data; it does
/// nothing when the drop finishes or is cancelled.
/// </summary>
public sealed class ItemDragSource : IDragSource
{
    public void StartDrag(IDragInfo dragInfo)
    {
        // SourceItems is enumerated here to count it, and again below for the single-item case, so
        // it must allow more than one pass.
        int count = System.Linq.Enumerable.Count(System.Linq.Enumerable.Cast<object>(dragInfo.SourceItems));
        
        // With one item the data is that item itself; with several it is the list built by
        // TypeUtilities.CreateDynamicallyTypedList; with zero items Data is not assigned and keeps
        // whatever value dragInfo already held.
        if (count == 1)
            dragInfo.Data = System.Linq.Enumerable.First(System.Linq.Enumerable.Cast<object>(dragInfo.SourceItems));
        else if (count > 1)
            dragInfo.Data = TypeUtilities.CreateDynamicallyTypedList(dragInfo.SourceItems);

        // Copy and Move are offered whenever Data ended up non-null, and None otherwise, so an
        // empty selection on a fresh dragInfo yields no permitted effect.
        dragInfo.Effects = (dragInfo.Data != null) ? DragDropEffects.Copy | DragDropEffects.Move : DragDropEffects.None;
    }
    
    /// <summary>
    /// Returns true unconditionally, so any selection, including an empty one, reaches StartDrag.
    /// </summary>
    public bool CanStartDrag(IDragInfo dragInfo)
    {
        return true;
    }
    
    public void Dropped(IDropInfo dropInfo)
    {
    }
    
    public void DragCancelled()
    {
    }
}

/// <summary>
/// Pairs a text value with a file name value; the types are left open, and the constructor stores
/// both without checking them.
/// </summary>
internal sealed class TextFileBox<T0, T1>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 text;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 fileName;
    
    [System.Diagnostics.DebuggerHidden]
    public TextFileBox(T0 text, T1 fileName)
    {
        this.text = text;
        this.fileName = fileName;
    }
    
    public T0 Text
    {
        get
        {
            return this.text;
        }
    }
    
    public T1 FileName
    {
        get
        {
            return this.fileName;
        }
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder(StringTable.ejy(2004159383));
        builder.Append(this.text);
        builder.Append(StringTable.ejy(2004159463));
        builder.Append(this.fileName);
        builder.Append(StringTable.ejy(2004158265));
        return builder.ToString();
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        TextFileBox<T0, T1> anon = obj as TextFileBox<T0, T1>;
        // A box equals another only when both the text and the file name match under their default
        // comparers.
        return ((((anon) != (null) && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.text, anon.text)) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.fileName, anon.fileName)));
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        int hashCode = 1349964995;
        hashCode = ((-1521134295 * hashCode) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(this.text));
        hashCode = ((-1521134295 * hashCode) + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(this.fileName));
        return hashCode;
    }
}

/// <summary>
/// Stateless helpers for switching a control's visual state and locating the state groups declared
/// on its template root.
/// </summary>
internal static class VisualStateHelper
{
    /// <summary>
    /// Tries the state names in the given order and stops at the first one that
    /// VisualStateManager.GoToState accepts. If none is accepted, or the array is empty, the
    /// control's state is left unchanged; for example, passing "A","B" for a control that lacks A
    /// but has B ends in B.
    /// </summary>
    public static void SetVisualState(System.Windows.Controls.Control control, bool animated, params string[] states)
    {
        foreach (string state in states)
            if (VisualStateManager.GoToState(control, state, animated))
                break;
    }
 
    /// <summary>
    /// Returns the sole visual child only when there is exactly one; with zero or two or more
    /// children, or when that single child is not a FrameworkElement, it returns null.
    /// </summary>
    public static FrameworkElement FindFirstChildElement(DependencyObject depObj)
    {
        if (System.Windows.Media.VisualTreeHelper.GetChildrenCount(depObj)==1)
        { 
          FrameworkElement child = System.Windows.Media.VisualTreeHelper.GetChild(depObj, 0) as FrameworkElement;
          return child;
        }
        else
          return null;
    }

    /// <summary>
    /// Visual state groups are read from the element returned by FindFirstChildElement rather than
    /// from d itself, so this works only when d has exactly one visual child.
    /// </summary>
    public static VisualStateGroup FindVisualStateGroup(DependencyObject d, string group)
    {
        FrameworkElement root = FindFirstChildElement(d); if (root == null) return null;
        // Name matching uses string equality, which is ordinal and case-sensitive; the first
        // matching group is returned, or null when no group has that name.
        return VisualStateManager.GetVisualStateGroups(root)
                                 .OfType<VisualStateGroup>()
                                 .Where(s => s.Name == group)
                                 .FirstOrDefault();
    }
}

/// <summary>
/// Holds a label and a data value together; both are immutable after construction and compared by
/// value.
/// </summary>
internal sealed class BookJoinResult<T0, T1>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 label;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 data;
    
    [System.Diagnostics.DebuggerHidden]
    public BookJoinResult(T0 label, T1 data)
    {
        this.label = label;
        this.data = data;
    }
    
    public T0 Label
    {
        get
        {
            return this.label;
        }
    }
    
    public T1 Data
    {
        get
        {
            return this.data;
        }
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder(StringTable.ejy(2004158242));
        builder.Append(this.label);
        builder.Append(StringTable.ejy(2004159976));
        builder.Append(this.data);
        builder.Append(StringTable.ejy(2004158265));
        return builder.ToString();
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        BookJoinResult<T0, T1> anon = obj as BookJoinResult<T0, T1>;
        // Equality needs both the label and the data to match; swapping them between two instances
        // does not make the instances equal.
        return ((((anon) != (null) && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.label, anon.label)) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.data, anon.data)));
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        int hashCode = 963744403;
        hashCode = ((-1521134295 * hashCode) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(this.label));
        hashCode = ((-1521134295 * hashCode) + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(this.data));
        return hashCode;
    }
}

/// <summary>
/// Lets an event handler reach its source object through a WeakReference, so the listener itself
/// does not keep the source alive. The class constraint on T0 makes the null checks and the cast
/// from Target meaningful.
/// </summary>
internal sealed class WeakCollectionListener<T0, T1, T2> where T0 : class
{
    /// <summary>
    /// Only this weak handle links the listener to the source; once the source is collected, Target
    /// returns null.
    /// </summary>
    private System.WeakReference weakSource;
    /// <summary>
    /// Receives the live source plus the two event arguments; it must be set before events arrive,
    /// or OnEvent does nothing while the source lives.
    /// </summary>
    private System.Action<T0, T1, T2> onEventAction;
    /// <summary>
    /// Called with this listener when the source is found collected or when Detach is invoked; it
    /// is cleared after its first run.
    /// </summary>
    private System.Action<WeakCollectionListener<T0, T1, T2>> onDetachAction;
    
    public WeakCollectionListener(T0 eventSource)
    {
        // A null source is rejected at once, since a weak handle to null would look like an
        // already collected source on the first event.
        if ((eventSource == null))
            throw new System.ArgumentNullException(StringTable.ejy(2004162384));
        
        this.weakSource = new System.WeakReference(eventSource);
    }
    
    public System.Action<T0, T1, T2> OnEventAction
    {
        get
        {
            return this.onEventAction;
        }
        set
        {
            this.onEventAction = value;
        }
    }
    
    public System.Action<WeakCollectionListener<T0, T1, T2>> OnDetachAction
    {
        get
        {
            return this.onDetachAction;
        }
        set
        {
            this.onDetachAction = value;
        }
    }
    
    public void OnEvent(T1 arg1, T2 arg2)
    {
        // Copying Target into a local holds a strong reference for the rest of this call, so the
        // source cannot be collected between the null check and the callback.
        T0 target = ((T0)(this.weakSource.Target));
        
        if ((target != null))
        {
            if ((this.OnEventAction != null))
                this.OnEventAction(target, arg1, arg2);
        }
        else
        {
            // A collected source means no callback can ever run again, so the listener detaches
            // itself on the first event that finds it gone.
            this.Detach();
        }
    }
    
    public void Detach()
    {
        // The detach callback runs at most once: it is cleared right after it runs, so later
        // Detach calls and later events on a dead source do nothing.
        if ((this.OnDetachAction != null))
        {
            this.OnDetachAction(this);
            this.OnDetachAction = null;
        }
    }
}

/// <summary>
/// Holds an author value together with a synonym value; the two type parameters are unconstrained,
/// so nulls are allowed.
/// </summary>
internal sealed class AuthorSynonymPair<T0, T1>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 author;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 synonym;
    
    [System.Diagnostics.DebuggerHidden]
    public AuthorSynonymPair(T0 author, T1 synonym)
    {
        this.author = author;
        this.synonym = synonym;
    }
    
    public T0 Author
    {
        get
        {
            return this.author;
        }
    }
    
    public T1 Synonym
    {
        get
        {
            return this.synonym;
        }
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder(StringTable.ejy(2004159475));
        builder.Append(this.author);
        builder.Append(StringTable.ejy(2004159425));
        builder.Append(this.synonym);
        builder.Append(StringTable.ejy(2004158265));
        return builder.ToString();
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        AuthorSynonymPair<T0, T1> anon = obj as AuthorSynonymPair<T0, T1>;
        // Two pairs match only when both the author and the synonym compare equal under each
        // type's default comparer.
        return ((((anon) != (null) && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.author, anon.author)) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.synonym, anon.synonym)));
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // Starts from this type's own seed and folds in the author hash and then the synonym hash,
        // as the other pairs do.
        int hashCode = 1940934636;
        hashCode = ((-1521134295 * hashCode) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(this.author));
        hashCode = ((-1521134295 * hashCode) + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(this.synonym));
        return hashCode;
    }
}
