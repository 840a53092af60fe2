/*
 * Extends collection-change event data with a settable Cancel flag, so a handler can mark the
 * change as refused.
 */
using System.Collections.Specialized;

internal sealed class CancelableCollectionChangedEventArgs : NotifyCollectionChangedEventArgs
{
    bool cancel;

    public CancelableCollectionChangedEventArgs(NotifyCollectionChangedAction action)
        : base(action)
    {
    }

    public bool Cancel
    {
        get { return cancel; }
        set { cancel = value; }
    }
}
