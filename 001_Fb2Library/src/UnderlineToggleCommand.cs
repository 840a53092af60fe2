/*
 * Underline toggle for a RichTextBox: execution goes through the built-in ToggleUnderline editing
 * command, and the checked state is read from the current selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

internal sealed class UnderlineToggleCommand : CheckableCommandBase
{
    private readonly RichTextBox _textBox;

    public UnderlineToggleCommand(RichTextBox selection)
        : base(selection)
    {
        _textBox = selection;
    }

    protected override RoutedCommand Command
    {
        get
        {
            return EditingCommands.ToggleUnderline;
        }
    }

    public override bool? IsChecked
    {
        get
        {
            object value = _textBox.Selection.GetPropertyValue(Inline.TextDecorationsProperty);
            // A selection with mixed decorations returns UnsetValue, so it reads as unchecked.
            return value != DependencyProperty.UnsetValue && value != null && value.Equals(TextDecorations.Underline);
        }
    }
}
