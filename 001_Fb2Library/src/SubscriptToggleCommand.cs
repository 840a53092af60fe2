/*
 * Binds the subscript toggle to a checkable command whose checked state is read from the
 * selection's baseline alignment.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

internal sealed class SubscriptToggleCommand : CheckableCommandBase
{
    private readonly RichTextBox richTextBox;

    public SubscriptToggleCommand(RichTextBox a) : base(a)
    {
        richTextBox = a;
    }

    protected override RoutedCommand Command { get { return EditingCommands.ToggleSubscript; } }

    protected override void OnSelectionChanged()
    {
        base.OnSelectionChanged();
        // Besides the base selection handling, availability is re-queried on every selection
        // change.
        RaiseCanExecuteChanged();
    }

    public override bool? IsChecked
    {
        get
        {
            var value = richTextBox.Selection.GetPropertyValue(Inline.BaselineAlignmentProperty);
            // Checked only when the whole selection shares the Subscript baseline; a mixed
            // selection gives UnsetValue and reads as unchecked.
            return value != DependencyProperty.UnsetValue && (value != null && value.Equals(BaselineAlignment.Subscript));
        }
    }

    public override void Execute(object parameter)
    {
        base.Execute(parameter);
        RaiseIsCheckedChanged();
    }
}
