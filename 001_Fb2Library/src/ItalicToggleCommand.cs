/*
 * Binds the italic toggle to a checkable command whose checked state is read from the rich text
 * box selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

internal sealed class ItalicToggleCommand : CheckableCommandBase
{
    private readonly RichTextBox richTextBox;

    public ItalicToggleCommand(RichTextBox a) : base(a)
    {
        richTextBox = a;
    }

    protected override RoutedCommand Command { get { return EditingCommands.ToggleItalic; } }

    public override bool? IsChecked
    {
        get
        {
            var value = richTextBox.Selection.GetPropertyValue(TextElement.FontStyleProperty);
            // Checked only when the whole selection shares the Italic font style; a mixed
            // selection yields UnsetValue and so reads as unchecked.
            return value != DependencyProperty.UnsetValue && (value != null && value.Equals(FontStyles.Italic));
        }
    }
}
