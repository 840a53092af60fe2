/*
 * Forwards Execute and CanExecute to a routed command that each subclass supplies, always passing
 * the editor as the target so the command acts on that editor.
 */
using System.Windows.Controls;
using System.Windows.Input;

internal abstract class EditorCommandBase : TextBoxCommandBase
{
    #region Construction

    protected EditorCommandBase(RichTextBox editor)
        : base(editor)
    {
    }

    #endregion

    #region Properties

    protected abstract RoutedCommand Command { get; }

    #endregion

    #region Public methods

    public override void Execute(object parameter)
    {
        Command.Execute(parameter, Editor);
    }

    public override bool CanExecute(object parameter)
    {
        return Command.CanExecute(parameter, Editor);
    }

    #endregion
}
