/*
 * Exposes the font size of a RichTextBox selection as a bindable value and applies a new size to
 * the selection when executed. Selection changes raise BindableValueChanged, and each read of
 * BindableValue records the time. Execute does nothing within 500 ms of the last read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using Fb2Library.Commands;

internal sealed class RichTextFontSizeBindable : TextBoxCommandBase, IBindable
{
    #region IBindableCommand Members

    DateTime _lastChecked;
    EventHandler _valueChanged;
    readonly RichTextBox _target;

    public RichTextFontSizeBindable(RichTextBox target)
        : base(target)
    {
        _target = target;
    }

    public event EventHandler BindableValueChanged
    {
        // The accessor retries the combine in a CompareExchange loop until no other thread has
        // replaced the delegate between the read and the write.
        add
        {
            EventHandler handler2;
            EventHandler bindableValueChanged = _valueChanged;
            do
            {
                handler2 = bindableValueChanged;
                EventHandler value2 = (EventHandler)Delegate.Combine(handler2, value);
                bindableValueChanged = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _valueChanged, value2, handler2);
            } while (bindableValueChanged != handler2);
        }
        remove
        {
            EventHandler handler2;
            EventHandler bindableValueChanged = _valueChanged;
            do
            {
                handler2 = bindableValueChanged;
                EventHandler value2 = (EventHandler)Delegate.Remove(handler2, value);
                bindableValueChanged = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _valueChanged, value2, handler2);
            } while (bindableValueChanged != handler2);
        }
    }

    public object BindableValue
    {
        get
        {
            _lastChecked = DateTime.UtcNow;
            object value = _target.Selection.GetPropertyValue(TextElement.FontSizeProperty);
            // A selection that mixes font sizes yields UnsetValue, which is reported as null.
            return value == DependencyProperty.UnsetValue ? null : value;
        }
    }

    void OnValueChanged()
    {
        if (_valueChanged != null)
            _valueChanged(this, EventArgs.Empty);
    }
    #endregion

    protected override void OnSelectionChanged()
    {
        OnValueChanged();
    }

    // Can execute always.
    public override bool CanExecute(object parameter)
    {
        return true;
    }

    public override void Execute(object parameter)
    {
        // If the value was read at time t, an Execute at t + 300 ms returns at once, while one at
        // t + 600 ms applies the size.
        if ((DateTime.UtcNow - _lastChecked).TotalMilliseconds < 500)
            return;
        // A null parameter leaves the selection unchanged.
        if (parameter != null)
        {
            _target.Selection.ApplyPropertyValue(TextElement.FontSizeProperty, parameter);
        }
    }
}
