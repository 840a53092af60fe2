/*
 * Links a rich text box's selected font family to a bindable command. BindableValue reports the
 * family at the selection, BindableValueChanged fires on every selection change, and Execute
 * applies a given family to the selection. Execute is ignored for 500 ms after each read of
 * BindableValue.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Fb2Library.Commands;

sealed class FontFamilyBindable
    : TextBoxCommandBase, IBindable
{
    private EventHandler bindableValueChanged;
    /// <summary>
    /// Starts at MinValue so the first Execute is never throttled.
    /// </summary>
    private DateTime lastPollTime = DateTime.MinValue;
    private readonly RichTextBox richTextBox;

    public FontFamilyBindable( RichTextBox textBox )
        : base( textBox )
    {
        richTextBox = textBox;
    }

    public event EventHandler BindableValueChanged
    {
        add
        {
            // Lock-free subscribe: combine with the current delegate and swap it in only if no
            // other thread changed the field meanwhile, otherwise retry with the newer value.
            EventHandler current = bindableValueChanged;
            EventHandler original;
            do {
                original = current;
                EventHandler combined = (EventHandler)Delegate.Combine( original, value );
                current = System.Threading.Interlocked.CompareExchange<EventHandler>( ref bindableValueChanged, combined, original );
            } while( current != original );
        }

        remove
        {
            // Same retry loop as add, removing the handler instead of combining it.
            EventHandler current = bindableValueChanged;
            EventHandler original;
            do {
                original = current;
                EventHandler reduced = (EventHandler)Delegate.Remove( original, value );
                current = System.Threading.Interlocked.CompareExchange<EventHandler>( ref bindableValueChanged, reduced, original );
            } while( current != original );
        }
    }

    public object BindableValue
    {
        get
        {
            lastPollTime = System.DateTime.UtcNow;
            
            // A selection mixing several families gives UnsetValue, which is reported as null.
            object fontFamily = richTextBox.Selection.GetPropertyValue( TextElement.FontFamilyProperty );
            if( fontFamily != DependencyProperty.UnsetValue ) {
                return fontFamily;
            }

            return null;
        }
    }

    private void RaiseBindableValueChanged()
    {
        EventHandler handler = bindableValueChanged;
        if( handler != null ) {
            handler( this, EventArgs.Empty );
        }
    }

    protected override void OnSelectionChanged()
    {
        RaiseBindableValueChanged();
    }

    public override void Execute( object parameter )
    {
        // we need to have some delay between change of the button state and value we poll.
        // otherwise we will get the wrong result
        if((System.DateTime.UtcNow - lastPollTime).TotalMilliseconds < 500 ) {
            return;
        }

        // A null parameter applies nothing.
        if( parameter != null ) {
            richTextBox.Selection.ApplyPropertyValue( TextElement.FontFamilyProperty, parameter );
        }
    }

    public override bool CanExecute( object parameter )
    {
        // Always executable, so the throttle above is the only guard.
        return true;            
    }
}
