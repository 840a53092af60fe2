/*
 * Binds the numbered-list toggle to a checkable command that reads as checked when the selection
 * lies in a decimal list, and signals a checked-state change after each toggle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

internal sealed class ListNumberingToggleCommand : CheckableCommandBase
{
    private readonly RichTextBox richTextBox;

    public ListNumberingToggleCommand(RichTextBox a) : base(a)
    {
        richTextBox = a;
    }

    protected override RoutedCommand Command { get { return EditingCommands.ToggleNumbering; } }

    public override bool? IsChecked
    {
        get
        {
            var startParagraph = richTextBox.Selection.Start.Paragraph;
            var endParagraph = richTextBox.Selection.End.Paragraph;
            if (startParagraph != null && endParagraph != null)
            {
                var startItem = startParagraph.Parent as ListItem;
                var endItem = endParagraph.Parent as ListItem;
                // Both ends must be items of the very same list, so a selection spanning two lists
                // or leaving a list is unchecked; only the Decimal marker counts, so a bulleted
                // list is unchecked too.
                if (startItem != null && endItem != null && object.ReferenceEquals(startItem.List, endItem.List) && startItem.List != null)
                {
                    if (startItem.List.MarkerStyle == TextMarkerStyle.Decimal)
                        return true;
                }
            }
            return false;
        }
    }

    public override void Execute(object parameter)
    {
        base.Execute(parameter);
        RaiseIsCheckedChanged();
    }
}
