/*
 * Toggles a sidebar through one of two controls: a grid splitter's IsCollapsed or an OutlookBar's
 * IsMaximized, whichever the constructor received. The command is also ICheckable. IsChecked reads
 * the control's current state, and IsCheckedChanged fires whenever the control reports a change,
 * whether Execute flipped it or something else did. CanExecute is always true, and both events use
 * lock-free compare-and-swap accessors.
 */
using System;
using System.Threading;
using System.Windows.Input;
using Fb2Library;
using Fb2Library.Commands;
using Fb2Library.Properties;
using Odyssey.Controls;

internal sealed class SidebarToggleCommand : ICommand, ICheckable
{
    /// <summary>
    /// Backing delegates for the two events. They are updated only through the compare-and-swap
    /// loops in the accessors.
    /// </summary>
    private EventHandler canExecuteChanged;
    private EventHandler isCheckedChanged;

    /// <summary>
    /// Each constructor sets exactly one of splitter and bar. Execute and IsChecked test splitter
    /// first and otherwise assume bar is set.
    /// </summary>
    private readonly ExtendedGridSplitter splitter;
    private readonly OutlookBar bar;

    public SidebarToggleCommand(ExtendedGridSplitter splitter)
    {
        if (splitter == null)
        {
            throw new ArgumentNullException(Resources.Text031);
        }
        
        this.splitter = splitter;
        // Listens to the splitter so that IsChecked listeners are told about collapses, whatever
        // their source.
        this.splitter.IsCollapsedChanged += this.OnIsCollapsedChanged;
    }

    public SidebarToggleCommand(OutlookBar bar)
    {
        if (bar == null)
        {
            throw new ArgumentNullException(Resources.Text032);
        }

        this.bar = bar;
        // The bar's maximize changes go to the same handler, so both modes raise IsCheckedChanged
        // the same way.
        this.bar.IsMaximizedChanged += this.OnIsCollapsedChanged;
    }

    public event EventHandler CanExecuteChanged
    {
        add
        {
            EventHandler handler2;
            EventHandler comparand = this.canExecuteChanged;
            do
            {
                // Reads the current delegate, builds the combined one and stores it only if the
                // field still holds what was read. If another thread changed the field in between,
                // the loop retries with the new value, so concurrent subscriptions are not lost.
                handler2 = comparand;
                EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                comparand = Interlocked.CompareExchange<EventHandler>(ref this.canExecuteChanged, handler3, handler2);
            }
            while (comparand != handler2);
        }
        remove
        {
            EventHandler handler2;
            EventHandler comparand = this.canExecuteChanged;
            do
            {
                // Same retry loop as add, using Delegate.Remove. Removing a handler that was never
                // added leaves the list unchanged.
                handler2 = comparand;
                EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                comparand = Interlocked.CompareExchange(ref this.canExecuteChanged, handler3, handler2);
            }
            while (comparand != handler2);
        }
    }

    public event EventHandler IsCheckedChanged
    {
        add
        {
            EventHandler handler2;
            EventHandler comparand = this.isCheckedChanged;
            do
            {
                handler2 = comparand;
                EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                comparand = Interlocked.CompareExchange<EventHandler>(ref this.isCheckedChanged, handler3, handler2);
            }
            while (comparand != handler2);
        }
        remove
        {
            EventHandler handler2;
            EventHandler comparand = this.isCheckedChanged;
            do
            {
                handler2 = comparand;
                EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                comparand = Interlocked.CompareExchange(ref this.isCheckedChanged, handler3, handler2);
            }
            while (comparand != handler2);
        }
    }

    private void OnIsCollapsedChanged(object sender, EventArgs e)
    {
        this.OnIsCheckedChanged();
    }

    private void OnCanExecuteChanged()
    {
        if (this.canExecuteChanged != null)
        {
            this.canExecuteChanged(this, EventArgs.Empty);
        }
    }

    private void OnIsCheckedChanged()
    {
        if (this.isCheckedChanged != null)
        {
            this.isCheckedChanged(this, EventArgs.Empty);
        }
    }
    #region ICommand Members

    public void Execute(object parameter)
    {
        if (this.splitter != null)
        {
            // Flipping the splitter makes it raise IsCollapsedChanged, which reaches
            // OnIsCheckedChanged. Execute therefore does not raise the event itself.
            this.splitter.IsCollapsed = !this.splitter.IsCollapsed;
        }
        else
        {
            this.bar.IsMaximized = !this.bar.IsMaximized;
        }
    }

    public bool CanExecute(object parameter)
    {
        return true;
    }
    #endregion

    #region ICheckable Members

    /// <summary>
    /// Never null, despite the nullable type.
    /// </summary>
    public bool? IsChecked
    {
        get
        {
            if (this.splitter != null)
            {
                return this.splitter.IsCollapsed;
            }

            // For the bar, checked is the inverse of maximized. A maximized bar reports false and
            // a non-maximized bar reports true.
            return !this.bar.IsMaximized;
        }
    }

    #endregion
}
