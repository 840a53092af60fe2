using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

internal sealed class InteractionState
{
    public InteractionState(Control control)
    {
        Control = control;
        control.Loaded += OnLoaded;
        control.IsEnabledChanged += OnIsEnabledChanged;
    }

    public Control Control { get; private set; }
    public bool IsFocused { get; private set; }
    public bool IsMouseOver { get; private set; }
    public bool IsReadOnly { get; private set; }
    public bool IsPressed { get; private set; }
    /// <summary>
    /// Starts at DateTime.MinValue, so the first press is always far outside the 500 ms window and
    /// counts as a single click.
    /// </summary>
    private DateTime LastClickTime { get; set; }
    private Point LastClickPosition { get; set; }
    public int ClickCount { get; private set; }

    /// <summary>
    /// Does nothing unless the control implements VisualStateTarget; the flags still change, but no
    /// visual state is applied.
    /// </summary>
    private void CallEditorStates(bool ignoreFocusVisual)
    {
        var control = Control as VisualStateTarget;
        if (control != null)
            control.UpdateVisualState(ignoreFocusVisual);
    }

    /// <summary>
    /// Only one common state is chosen, with priority Disabled, ReadOnly, Pressed, MouseOver,
    /// Normal. Each call passes the preferred name first and then further names. Focus is set in a
    /// separate call, so a control can be MouseOver and Focused at once.
    /// </summary>
    public void UpdateVisualState(bool ignoreFocusVisual)
    {
        if (!Control.IsEnabled)
            VisualStateHelper.SetVisualState(Control, ignoreFocusVisual, "Disabled", "Normal");
        else if (IsReadOnly)
            VisualStateHelper.SetVisualState(Control, ignoreFocusVisual, "ReadOnly", "Normal");
        else if (IsPressed)
            VisualStateHelper.SetVisualState(Control, ignoreFocusVisual, "Pressed", "MouseOver", "Normal");
        else if (IsMouseOver)
            VisualStateHelper.SetVisualState(Control, ignoreFocusVisual, "MouseOver", "Normal");
        else
            VisualStateHelper.SetVisualState(Control, ignoreFocusVisual, "Normal");

        if (IsFocused)
            VisualStateHelper.SetVisualState(Control, ignoreFocusVisual, "Focused", "Unfocused");
        else
            VisualStateHelper.SetVisualState(Control, ignoreFocusVisual, "Unfocused");
    }

    /// <summary>
    /// On load, ignoreFocusVisual is false, unlike most other refresh paths, which pass true.
    /// </summary>
    private void OnLoaded(object o, RoutedEventArgs e)
    {
        CallEditorStates(false);
    }

    /// <summary>
    /// Control.IsEnabledChanged is the only reliable way to react to IsEnabled changes.
    /// </summary>
    private void OnIsEnabledChanged(object o, DependencyPropertyChangedEventArgs e)
    {
        var isEnabled = (bool)e.NewValue;
        // Disabling clears every interaction flag so that re-enabling does not bring back a stale
        // pressed, hover or focused look.
        if (!isEnabled)
        {
            IsPressed = false;
            IsMouseOver = false;
            IsFocused = false;
        }
        CallEditorStates(true);
    }

    public void SetReadOnly(bool value)
    {
        IsReadOnly = value;
        // The flags are reset only when leaving read-only; entering read-only keeps them.
        if (!value)
        {
            IsPressed = false;
            IsMouseOver = false;
            IsFocused = false;
        }
        CallEditorStates(true);
    }

    public void ResetVisualState()
    {
        CallEditorStates(false);
    }

    /// <summary>
    /// The event args are only null-checked; focus is recorded only while enabled, and the returned
    /// IsEnabled lets the caller decide whether to go on to ShowEnabledState.
    /// </summary>
    public bool BeginFocus(RoutedEventArgs e)
    {
        if (e == null)
            throw new ArgumentNullException("e");

        var isEnabled = Control.IsEnabled;
        if (isEnabled)
        {
            IsFocused = true;
        }
        return isEnabled;
    }

    public void ShowEnabledState()
    {
        CallEditorStates(true);
    }

    public bool EndFocus(RoutedEventArgs e)
    {
        if (e == null)
            throw new ArgumentNullException("e");

        var isEnabled = Control.IsEnabled;
        if (isEnabled)
        {
            IsFocused = false;
        }
        return isEnabled;
    }

    public void ReleasePressState()
    {
        IsPressed = false;
        CallEditorStates(true);
    }

    public bool BeginMouseOver(MouseEventArgs e)
    {
        if (e == null)
            throw new ArgumentNullException("e");

        var isEnabled = Control.IsEnabled;
        if (isEnabled)
        {
            IsMouseOver = true;
        }
        return isEnabled;
    }

    public void ShowHoverState()
    {
        CallEditorStates(true);
    }

    public bool EndMouseOver(MouseEventArgs e)
    {
        if (e == null)
            throw new ArgumentNullException("e");

        var isEnabled = Control.IsEnabled;
        if (isEnabled)
        {
            IsMouseOver = false;
        }
        return isEnabled;
    }

    public void ShowIdleState()
    {
        CallEditorStates(true);
    }

    /// <summary>
    /// Counts successive clicks: a press within 500 ms of the previous one and less than 3 units
    /// away (squared distance under 9) increments ClickCount, otherwise it restarts at 1. E.g.
    /// previous press at (10,10) 300 ms ago, new press at (12,11): dx=2, dy=1, 4+1=5&lt;9, so the
    /// count goes from 1 to 2.
    /// </summary>
    public bool BeginPress(MouseButtonEventArgs e)
    {
        if (e == null)
            throw new ArgumentNullException("e");

        var isEnabled = Control.IsEnabled;
        if (isEnabled)
        {
            var utcNow = DateTime.UtcNow;
            var point = e.GetPosition(Control);
            var ms = (utcNow - LastClickTime).TotalMilliseconds;
            var lastClickPoint = LastClickPosition;
            var vectorX = point.X - lastClickPoint.X;
            var vectorY = point.Y - lastClickPoint.Y;
            var distance2 = vectorX * vectorX + vectorY * vectorY;
            if (ms < 500d && distance2 < 9d)
            {
                ClickCount++;
            }
            else
            {
                ClickCount = 1;
            }
            LastClickTime = utcNow;
            LastClickPosition = point;

            IsPressed = true;
        }
        else
        {
            // A press on a disabled control resets the count but records no time or position, so
            // the next enabled press is compared with the last enabled one.
            ClickCount = 1;
        }

        return isEnabled;
    }

    public void ShowPressedState()
    {
        CallEditorStates(true);
    }

    public bool EndPress(MouseButtonEventArgs e)
    {
        if (e == null)
            throw new ArgumentNullException("e");

        var isEnabled = Control.IsEnabled;
        if (isEnabled)
        {
            IsPressed = false;
        }
        return isEnabled;
    }

    public void ShowReleasedState()
    {
        CallEditorStates(true);
    }

    /// <summary>
    /// Key presses change no flags here; both key methods only validate the argument and report
    /// IsEnabled.
    /// </summary>
    public bool BeginKeyPress(KeyEventArgs e)
    {
        if (e == null)
            throw new ArgumentNullException("e");

        return Control.IsEnabled;
    }

    public bool EndKeyPress(KeyEventArgs e)
    {
        if (e == null)
            throw new ArgumentNullException("e");

        return Control.IsEnabled;
    }
}
