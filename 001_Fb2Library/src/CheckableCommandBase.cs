/*
 * Adds a checked state and a change event to editor commands. Subclasses supply IsChecked, and
 * each OnSelectionChanged call raises IsCheckedChanged so listeners can read the state again. The
 * handler list is updated with compare-and-swap loops instead of locks.
 */
using System;
using System.Windows.Controls;

using Fb2Library.Commands;

internal abstract class CheckableCommandBase : EditorCommandBase, ICheckable
{
    #region Fields

    EventHandler _CheckedChanged;

    #endregion

    #region Construction

    protected CheckableCommandBase(RichTextBox editor)
        : base(editor)
    {
    }

    #endregion

    #region ICheckable members

    public abstract bool? IsChecked { get; }

    public event EventHandler IsCheckedChanged
    {
        add
        {
            // The loop retries until no other thread replaced the handler list between the read
            // and the swap; Combine with a null list returns just the new handler.
            var prevHandler = _CheckedChanged;
            EventHandler newHandler;
            do
            {
                newHandler = prevHandler;
                var lastHandler = (EventHandler)Delegate.Combine(newHandler, value);
                prevHandler = System.Threading.Interlocked.CompareExchange(ref _CheckedChanged, lastHandler, newHandler);
            }
            while (prevHandler != newHandler);
        }

        remove
        {
            // Removal uses the same retry loop; Remove returns null once the last handler is gone.
            var prevHandler = _CheckedChanged;
            EventHandler newHandler;
            do
            {
                newHandler = prevHandler;
                var lastHandler = (EventHandler)Delegate.Remove(newHandler, value);
                prevHandler = System.Threading.Interlocked.CompareExchange(ref _CheckedChanged, lastHandler, newHandler);
            }
            while (prevHandler != newHandler);
        }
    }

    #endregion


    #region EditorCommandBase overrides

    protected override void OnSelectionChanged()
    {
        RaiseIsCheckedChanged();
    }

    #endregion

    #region CheckableCommandBase methods

    protected void RaiseIsCheckedChanged()
    {
        // Copying the field first keeps a concurrent removal from nulling it between the check and
        // the call.
        EventHandler handlers = _CheckedChanged;
        if (handlers != null)
            handlers(this, EventArgs.Empty);
    }

    #endregion
}
