using System;
using System.Windows;

/// <summary>
/// Carries a property change with typed old and new values, optionally cancelable.
/// </summary>
public sealed class DependencyPropertyChangeArgs<T>:RoutedEventArgs {
    public DependencyProperty Property { get; private set; }

    public T OldValue { get; private set; }

    /// <summary>
    /// NewValue is publicly settable, so handlers may replace the value that gets applied.
    /// </summary>
    public T NewValue { get; set; }

    public bool IsCancelable { get; private set; }

    /// <summary>
    /// When this instance is canceled, be True.
    /// </summary>
    /// <exception cref="InvalidOperationException">If this instance can not be canceled, but Cancel Property is set to True.</exception>
    public bool Cancel
    {
        get { return _cancel;}
        set
        {
            // Non-cancelable events still accept Cancel = false silently; only setting true
            // throws.
            if(IsCancelable)
                _cancel = value;
            else if(value)
                throw new InvalidOperationException("Events of FinalizingLayout can not be canceled.");
            
        }
    }
    private bool _cancel;

    /// <summary>
    /// Indicates this Event has been coerced.
    /// </summary>
    public bool InCoercion { get; set; }
}
