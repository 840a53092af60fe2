/*
 * Base class for ICommand implementations that act on a text editor. The constructor subscribes to
 * the editor's SelectionChanged and routes each change to OnSelectionChanged, where subclasses can
 * call RaiseCanExecuteChanged so bound controls query CanExecute again.
 */
using System;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

internal abstract class TextBoxCommandBase : ICommand
{
	readonly TextBoxBase editor;

	protected TextBoxCommandBase(TextBoxBase editor)
	{
		if (editor == null) {
			throw new ArgumentNullException("editor");
		}
		this.editor = editor;
		editor.SelectionChanged += OnEditorSelectionChanged;
	}

	void OnEditorSelectionChanged(object sender, System.Windows.RoutedEventArgs e)
	{
		OnSelectionChanged();
	}

	protected virtual void OnSelectionChanged()
	{
	}

	/// <summary>
	/// Implements <see cref="ICommand"/> members.
	/// </summary>
	public event EventHandler CanExecuteChanged;

	protected void RaiseCanExecuteChanged()
	{
		// Copying the handler first avoids a race if a subscriber detaches between the null check
		// and the call.
		var handler = CanExecuteChanged;
		if (handler != null) {
			handler(this, EventArgs.Empty);
		}
	}

	public TextBoxBase Editor { get { return editor; } }

	#region ICommand Members

	public abstract void Execute(object parameter);

	public abstract bool CanExecute(object parameter);

	#endregion
}
