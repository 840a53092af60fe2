/*
 * Overrides the inherited field sort command's direction with ascending order.
 */
using System.ComponentModel;

internal sealed class AscendingSortList : FieldSortCommand
{
    protected override ListSortDirection SortDirection
    {
        get { return ListSortDirection.Ascending; }
    }
}
