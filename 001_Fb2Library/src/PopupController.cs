/*
 * Keeps a WPF Popup sized and placed inside the application window relative to its parent control,
 * and relays close and pointer notifications to subscribers. AttachHandlers hooks the popup's
 * Closed event, an optional PopupStates visual state group on the parent, and the child's focus,
 * mouse and size events. Each child resize then calls UpdatePosition. Subscribers register through
 * the Add/Remove pairs, which update the three delegate fields without locks. The private On
 * methods read a field once before invoking it, and DetachHandlers undoes the popup and
 * visual-state subscriptions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

internal sealed class PopupController
{
    /// <summary>
    /// Drop down has been closed
    /// </summary>
    private EventHandler closed;

    /// <summary>
    /// Mouse has left this dropdown
    /// </summary>
    private EventHandler left;

    /// <summary>
    /// Mouse is over this dropdown
    /// </summary>
    private EventHandler entered;

    /// <summary>
    /// True only after an AttachHandlers call that found the PopupStates group, until
    /// DetachHandlers unhooks it; DetachHandlers uses it to decide whether to look the group up
    /// again.
    /// </summary>
    private Boolean usesClosingVisualState;
    private Control parent;
    /// <summary>
    /// Infinity or NaN means no explicit limit; UpdatePosition then substitutes three fifths of the
    /// window height left over after the parent's height.
    /// </summary>
    private Double maxDropDownHeight;
    private Popup popup;
    /// <summary>
    /// Set by AttachHandlers from Popup.Child; it stays null when the child is not a
    /// FrameworkElement, which makes UpdatePosition return early.
    /// </summary>
    private FrameworkElement popupChild;

    /// <summary>
    /// Value indicating if the control uses VisualStates
    /// so it can wait for them to hide before closing popup
    /// </summary>
    public Boolean UsesClosingVisualState
    {
        get { return this.usesClosingVisualState; }
        private set { this.usesClosingVisualState = value; }
    }

    /// <summary>
    /// Control that this popup is bound to
    /// </summary>
    private Control Parent
    {
        get { return this.parent; }
        set { this.parent = value; }
    }

    /// <summary>
    /// Maximum control popupheight
    /// </summary>
    public Double MaxDropDownHeight
    {
        get { return this.maxDropDownHeight; }
        set { this.maxDropDownHeight = value; }
    }

    /// <summary>
    /// Actual popup
    /// </summary>
    public Popup Popup
    {
        get { return this.popup; }
        private set { this.popup = value; }
    }

    /// <summary>
    /// Actual popup child element
    /// </summary>
    private FrameworkElement PopupChild
    {
        get { return this.popupChild; }
        set { this.popupChild = value; }
    }

    /// <summary>
    /// Forwards straight to Popup, so Popup must be set before this is read or written, or a
    /// NullReferenceException follows.
    /// </summary>
    public Boolean IsOpen
    {
        get { return this.Popup.IsOpen; }
        set { this.Popup.IsOpen = value; }
    }

    /// <summary>
    /// Lock-free add: Delegate.Combine builds a new list from the snapshot, and CompareExchange
    /// installs it only if the field still holds that snapshot. Otherwise the value it returns
    /// becomes the new snapshot and the loop retries, so concurrent adds are not lost; combining
    /// with a null field yields just the action.
    /// </summary>
    public void AddClosed(EventHandler action)
    {
        EventHandler handler = this.closed, comparand;

        do
        {
            comparand = handler;
            EventHandler newHandler = (EventHandler)Delegate.Combine(comparand, action);
            handler = System.Threading.Interlocked.CompareExchange(ref this.closed, newHandler, comparand);
        }
        while (handler != comparand);
    }

    /// <summary>
    /// Same retry loop with Delegate.Remove; removing the last handler leaves the field null, and
    /// removing an absent action leaves the list unchanged.
    /// </summary>
    public void RemoveClosed(EventHandler action)
    {
        EventHandler handler = this.closed, comparand;

        do
        {
            comparand = handler;
            EventHandler newHandler = (EventHandler)Delegate.Remove(comparand, action);
            handler = System.Threading.Interlocked.CompareExchange(ref this.closed, newHandler, comparand);
        }
        while (handler != comparand);
    }

    /// <summary>
    /// Same compare-and-swap pattern as AddClosed, applied to the left field; RemoveLeft mirrors
    /// RemoveClosed.
    /// </summary>
    public void AddLeft(EventHandler action)
    {
        EventHandler handler = this.left, comparand;

        do
        {
            comparand = handler;
            EventHandler newHandler = (EventHandler)Delegate.Combine(comparand, action);
            handler = System.Threading.Interlocked.CompareExchange(ref this.left, newHandler, comparand);
        }
        while (handler != comparand);
    }

    public void RemoveLeft(EventHandler action)
    {
        EventHandler handler = this.left, comparand;

        do
        {
            comparand = handler;
            EventHandler newHandler = (EventHandler)Delegate.Remove(comparand, action);
            handler = System.Threading.Interlocked.CompareExchange(ref this.left, newHandler, comparand);
        }
        while (handler != comparand);
    }

    /// <summary>
    /// Same pattern again for the entered field, with RemoveEntered mirroring RemoveClosed.
    /// </summary>
    public void AddEntered(EventHandler action)
    {
        EventHandler handler = this.entered, comparand;

        do
        {
            comparand = handler;
            EventHandler newHandler = (EventHandler)Delegate.Combine(comparand, action);
            handler = System.Threading.Interlocked.CompareExchange(ref this.entered, newHandler, comparand);
        }
        while (handler != comparand);
    }

    public void RemoveEntered(EventHandler action)
    {
        EventHandler handler = this.entered, comparand;

        do
        {
            comparand = handler;
            EventHandler newHandler = (EventHandler)Delegate.Remove(comparand, action);
            handler = System.Threading.Interlocked.CompareExchange(ref this.entered, newHandler, comparand);
        }
        while (handler != comparand);
    }

    /// <summary>
    /// Updates popup position
    /// </summary>
    public void UpdatePosition()
    {
        // Nothing to place until AttachHandlers has captured a FrameworkElement child and an
        // Application exists.
        if (this.Popup == null || this.PopupChild == null || Application.Current == null)
            return;

        // Uses the application's first window; only when there is none does it start at Parent and
        // climb the visual tree to a Window. If neither yields a Window, the method returns
        // without changes.
        UIElement control = Application.Current.Windows.Count > 0 ? Application.Current.Windows[0] : this.Parent;
        while (control != null && !(control is Window))
            control = VisualTreeHelper.GetParent(control) as UIElement;

        Window window = control as Window;
        if (window == null)
            return;

        Double windowActualWidth = window.ActualWidth,
               windowActualHeight = window.ActualHeight,
               childActualWidth = this.PopupChild.ActualWidth,
               childActualHeight = this.PopupChild.ActualHeight;

        // A zero size means layout has not measured the window or child yet, so placement waits
        // for a later SizeChanged call.
        if (windowActualHeight == 0 || windowActualWidth == 0 || childActualWidth == 0 || childActualHeight == 0)
            return;

        // Positions are relative to the popup's origin (popupX, popupY); targetX holds the
        // parent's width, not a coordinate.
        Double popupX = 0, popupY = 0,
               targetHeight = this.Parent.ActualHeight,
               targetX = this.Parent.ActualWidth,
               maxDropDownHeight = this.MaxDropDownHeight;

        // Example: window height 600 and parent height 30 give (600 - 30) * 3 / 5 = 342 as the
        // height cap.
        if (Double.IsInfinity(maxDropDownHeight) || Double.IsNaN(maxDropDownHeight))
            maxDropDownHeight = (windowActualHeight - targetHeight) * 3 / 5;

        // Clamps the child to the window width and the height cap, then widens it to at least the
        // parent's width; window 800, child 1000 and parent 120 give width 800.
        childActualWidth = Math.Min(childActualWidth, windowActualWidth);
        childActualHeight = Math.Min(childActualHeight, maxDropDownHeight);
        childActualWidth = Math.Max(targetX, childActualWidth);

        // Shifts left when the child would pass the window's right edge, but never below 0.
        Double finalX = popupX;
        if (windowActualWidth < finalX + childActualWidth)
        {
            finalX = windowActualWidth - childActualWidth;
            finalX = Math.Max(0, finalX);
        }

        // Prefers below the parent and flips above on bottom overflow; if above would go negative,
        // the side depends on whether popupY lies in the upper half of the space left after the
        // parent. With the numbers above, finalY = 30 and 30 + 342 = 372 fits in 600, so it stays
        // below.
        Boolean bottom = true;
        Double finalY = popupY + targetHeight;
        if (windowActualHeight < finalY + childActualHeight)
        {
            bottom = false;
            finalY = popupY - childActualHeight;
            if (finalY < 0)
            {
                if (popupY < (windowActualHeight - targetHeight) / 2)
                {
                    bottom = true;
                    finalY = popupY + targetHeight;
                }
                else
                {
                    bottom = false;
                    finalY = popupY - childActualHeight;
                }
            }
        }

        // Shrinks the cap to the room on the chosen side: below, the window height minus finalY
        // (600 - 30 = 570, so 342 stays); above, popupY.
        maxDropDownHeight = bottom ? Math.Min(windowActualHeight - finalY, maxDropDownHeight) : Math.Min(popupY, maxDropDownHeight);

        // Offsets are zeroed and the child is placed through Canvas attached properties, which
        // take effect only when the child sits in a Canvas.
        this.Popup.HorizontalOffset = 0;
        this.Popup.VerticalOffset = 0;
        this.PopupChild.MinWidth = targetX;
        this.PopupChild.MaxWidth = windowActualWidth;
        this.PopupChild.MinHeight = 0;
        // Math.Max keeps the cap from going negative when finalY exceeds the window height.
        this.PopupChild.MaxHeight = Math.Max(0, maxDropDownHeight);
        this.PopupChild.Width = childActualWidth;
        this.PopupChild.HorizontalAlignment = HorizontalAlignment.Left;
        this.PopupChild.VerticalAlignment = VerticalAlignment.Top;

        Canvas.SetLeft(this.PopupChild, finalX - popupX);
        Canvas.SetTop(this.PopupChild, finalY - popupY);
    }

    /// <summary>
    /// Raises the closed notification
    /// </summary>
    /// <param name="e">parameters object</param>
    private void OnClosed(EventArgs e)
    {
        // Copying the field to a local means a concurrent RemoveClosed cannot null it between the
        // check and the call.
        EventHandler handler = this.closed;
        if (handler != null)
            handler(this, e);
    }

    private void Popup_Closed(Object sender, EventArgs e)
    {
        OnClosed(EventArgs.Empty);
    }

    private void Parent_CurrentStateChanged(object sender, VisualStateChangedEventArgs e)
    {
        // Reaching the Closed state in the PopupStates group hides the popup and then raises the
        // closed notification.
        if (e != null && e.NewState != null && e.NewState.Name == "Closed")
        {
            if (this.Popup != null)
                this.Popup.IsOpen = false;

            Popup_Closed(this, EventArgs.Empty);
        }
    }

    public void DetachHandlers()
    {
        // The group is looked up and unhooked only if attaching found it, and the flag is cleared
        // only when that lookup succeeds.
        if (this.UsesClosingVisualState)
        {
            var group = VisualStateHelper.FindVisualStateGroup(this.Parent, "PopupStates");
            if (group != null)
            {
                group.CurrentStateChanged -= Parent_CurrentStateChanged;
                this.UsesClosingVisualState = false;
            }
        }

        if (this.popup != null)
        {
            this.popup.Closed -= new EventHandler(Popup_Closed);
        }
    }

    public void AttachHandlers()
    {
        // Calling this twice without DetachHandlers subscribes each handler twice, since += does
        // not check for duplicates.
        if (this.popup != null)
            this.popup.Closed += Popup_Closed;

        var group = VisualStateHelper.FindVisualStateGroup(this.Parent, "PopupStates");
        if (group != null)
        {
            group.CurrentStateChanged += Parent_CurrentStateChanged;
            this.UsesClosingVisualState = true;
        }

        if (this.Popup != null)
        {
            this.PopupChild = this.Popup.Child as FrameworkElement;
            if (this.PopupChild != null)
            {
                this.PopupChild.GotFocus += PopupChild_GotFocus;
                this.PopupChild.LostFocus += PopupChild_LostFocus;
                this.PopupChild.MouseEnter += PopupChild_MouseEnter;
                this.PopupChild.MouseLeave += PopupChild_MouseLeave;
                // Every child resize re-runs UpdatePosition, so placement follows the content's
                // size.
                this.PopupChild.SizeChanged += PopupChild_SizeChanged;
            }
        }
    }

    private void PopupChild_SizeChanged(Object sender, SizeChangedEventArgs e)
    {
        this.UpdatePosition();
    }

    private void PopupChild_MouseButtonDown(Object sender, MouseButtonEventArgs e)
    {
        if (this.popup != null)
            this.popup.IsOpen = false;
    }

    /// <summary>
    /// Raises the left notification
    /// </summary>
    /// <param name="e">parameters object</param>
    private void OnMouseLeave(EventArgs e)
    {
        EventHandler handler = this.left;
        if (handler != null)
            handler(this, e);
    }

    /// <summary>
    /// Raises the entered notification
    /// </summary>
    /// <param name="e">parameters object</param>
    private void OnMouseEnter(EventArgs e)
    {
        EventHandler handler = this.entered;
        if (handler != null)
            handler(this, e);
    }

    /// <summary>
    /// Handles got focus event
    /// </summary>
    private void PopupChild_GotFocus(Object sender, RoutedEventArgs e)
    {
        this.OnMouseLeave(EventArgs.Empty);
    }

    /// <summary>
    /// Handles lost focus event
    /// </summary>
    private void PopupChild_LostFocus(Object sender, RoutedEventArgs e)
    {
        this.OnMouseLeave(EventArgs.Empty);
    }

    /// <summary>
    /// Handles PopupChild MouseEnter event
    /// </summary>
    private void PopupChild_MouseEnter(Object sender, MouseEventArgs e)
    {
        this.OnMouseEnter(EventArgs.Empty);
    }

    /// <summary>
    /// Handles PopupChild MouseLeave event
    /// </summary>
    private void PopupChild_MouseLeave(Object sender, MouseEventArgs e)
    {
        this.OnMouseEnter(EventArgs.Empty);
    }
}
