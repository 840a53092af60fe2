/*
 * Binds the standard Paste command to a rich text editor through the shared editor command base.
 */
using System.Windows.Controls;
using System.Windows.Input;

internal sealed class PasteCommandHandler : EditorCommandBase
{
    public PasteCommandHandler(RichTextBox editor)
        : base(editor)
    {
    }

    protected override RoutedCommand Command
    {
        get { return ApplicationCommands.Paste; }
    }
}
