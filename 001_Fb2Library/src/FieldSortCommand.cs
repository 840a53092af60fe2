/*
 * Base for commands that sort a grid field. Subclasses supply the direction, and the command
 * parameter must be the Field to sort.
 */
using System;
using System.ComponentModel;
using Fb2Library.Commands;
using Infragistics.Windows.DataPresenter;

internal abstract class FieldSortCommand : LibraryCommand
{
	protected abstract ListSortDirection SortDirection { get; }

	protected override bool OnCanExecute(object parameter)
	{
		Field field = parameter as Field;
		if (field == null) return false;
		return true;
	}

	protected override void OnExecute(object parameter)
	{
		Field field = parameter as Field;
		if (field == null) return;

		FieldLayout layout = field.Owner;
		// A field already sorted the opposite way has its description removed first, so it can be
		// added again with this command's direction.
		if (layout.SortedFields.Contains(field))
		{
			FieldSortDescription description = layout.SortedFields[field];
			if (description.Direction != SortDirection)
			{
				layout.SortedFields.Remove(description);
			}
		}

		layout.SortedFields.Add(new FieldSortDescription(field.Name, SortDirection, false));
	}
}
