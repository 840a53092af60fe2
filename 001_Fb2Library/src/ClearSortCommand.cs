using Fb2Library.Commands;
using Infragistics.Windows.DataPresenter;

/// <summary>
/// Removes the sort of the field it is given; the other sorted fields keep theirs.
/// </summary>
internal sealed class ClearSortCommand : LibraryCommand
{
	protected override bool OnCanExecute(object parameter)
	{
		Field field = parameter as Field;
		return field != null && field.Owner.SortedFields.Contains(field);
	}

	protected override void OnExecute(object parameter)
	{
		Field field = parameter as Field;
		if (field == null) return;

		FieldLayout layout = field.Owner;
		if (layout.SortedFields.Contains(field))
		{
			layout.SortedFields.Remove(layout.SortedFields[field]);
		}
	}
}
