/*
 * Binds the WPF Delete editing command to a RichTextBox and re-checks whether it can run whenever
 * the selection changes.
 */
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

internal sealed class DeleteCommandBinding : EditorCommandBase
{
	public DeleteCommandBinding(RichTextBox editor) : base(editor)
	{
	}

	protected override RoutedCommand Command
	{
		get { return EditingCommands.Delete; }
	}

	protected override void OnSelectionChanged()
	{
		RaiseCanExecuteChanged();
	}
}
