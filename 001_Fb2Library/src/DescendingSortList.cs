/*
 * Overrides the inherited field sort command's direction with descending order.
 */
using System.ComponentModel;

internal sealed class DescendingSortList : FieldSortCommand
{
    protected override ListSortDirection SortDirection
    {
        get { return ListSortDirection.Descending; }
    }
}
