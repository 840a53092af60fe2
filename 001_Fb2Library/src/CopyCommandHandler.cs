using System.Windows.Controls;
using System.Windows.Input;

/// <summary>
/// Ties the editor command handling to ApplicationCommands.Copy.
/// </summary>
internal sealed class CopyCommandHandler : EditorCommandBase
{
    public CopyCommandHandler(RichTextBox editor)
        : base(editor)
    {
    }

    protected override RoutedCommand Command
    {
        get { return ApplicationCommands.Copy; }
    }
}
