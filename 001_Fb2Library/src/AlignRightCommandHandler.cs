/*
 * Gives CheckableCommandBase the WPF AlignRight editing command, with a checked state read from
 * the paragraph alignment of the editor's current selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

internal sealed class AlignRightCommandHandler : CheckableCommandBase
{
    #region Fields

    private readonly RichTextBox _editor;

    #endregion

    #region Construction

    public AlignRightCommandHandler(RichTextBox editor)
        : base(editor)
    {
        _editor = editor;
    }

    #endregion

    #region CheckableCommandBase overrides

    protected override RoutedCommand Command
    {
        get { return EditingCommands.AlignRight; }
    }

    public override bool? IsChecked
    {
        get
        {
            // The value comes back boxed, so Equals compares the enum values where == would only
            // compare references and never match.
            var value = _editor.Selection.GetPropertyValue(Block.TextAlignmentProperty);
            // Mixed or absent alignment gives false rather than null. Only an explicit Right value
            // counts as checked.
            return value != DependencyProperty.UnsetValue && value != null && value.Equals(TextAlignment.Right);
        }
    }

    #endregion
}
