using System.Windows.Documents;
using System.Windows.Input;

/// <summary>
/// Binds the Delete editing command; availability depends on the selection.
/// </summary>
internal sealed class DeleteCommandBinding : EditorCommandBase
{
	protected override RoutedCommand Command
	{
		get { return EditingCommands.Delete; }
	}

	protected override void OnSelectionChanged()
	{
		// Delete may become possible or impossible when the selection changes, so command state is
		// refreshed.
		RaiseCanExecuteChanged();
	}
}
