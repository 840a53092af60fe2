/*
 * Supplies the standard Cut routed command for a rich text editor and refreshes whether it can run
 * on each selection change.
 */
using System.Windows.Controls;
using System.Windows.Input;

internal sealed class CutCommand : EditorCommandBase
{
  public CutCommand(RichTextBox editor) : base(editor)
  {
  }

  protected override RoutedCommand Command
  {
    get
    {
      return ApplicationCommands.Cut;
    }
  }

  protected override void OnSelectionChanged()
  {
    RaiseCanExecuteChanged();
  }
}
