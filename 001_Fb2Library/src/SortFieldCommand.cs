/*
 * Groups a data-presenter field by adding it to its layout's sorted fields as a group-by entry.
 * The command is enabled only when the parameter is a Field, the presenter shows a group-by area
 * and the field allows grouping.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using Fb2Library.Commands;
using Infragistics.Windows.DataPresenter;
using InfragisticsField = Infragistics.Windows.DataPresenter.Field;

sealed class SortFieldCommand : LibraryCommand
{
    protected override bool OnCanExecute(object parameter)
    {
        for( var field = parameter as InfragisticsField; field != null; field = null )
        {
            var owner = field.Owner.DataPresenter;
            if( owner.GroupByAreaLocation == GroupByAreaLocation.None )
                return false;
            return field.AllowGroupByResolved;
        }

        return false;
    }

    protected override void OnExecute( object parameter )
    {
        for( var field = parameter as InfragisticsField; field != null; field = null )
        {
            var layout = field.Owner;
            // A field that is already sorted is left alone, so it is never added twice.
            if( layout.SortedFields.Contains( field ) )
                break;

            // The final true marks this sort description as a group-by entry rather than a plain
            // sort.
            layout.SortedFields.Add( new FieldSortDescription( field.Name, ListSortDirection.Ascending, true ) );
        }
    }
}
