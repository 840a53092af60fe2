/*
 * Copies the layout of an Infragistics data presenter to and from a configuration element.
 * SaveLayout reconciles the stored field layouts, sort descriptions and columns with the grid's
 * current state. For each live item it creates or updates a stored entry, and it deletes stored
 * entries left unmatched once the walk is done. ApplyLayout walks the stored layouts and pushes
 * sort order, visibility and widths back onto layouts and fields the grid has by name, skipping
 * any it lacks. ConvertLayout hands the element back unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Windows;
using Fb2Library.Config;
using Fb2Library.Services;
using Infragistics.Windows.DataPresenter;
using Field = Infragistics.Windows.DataPresenter.Field;

[ControlBinding(typeof(XamDataGrid), typeof(GridLayoutElement))]
[Export(typeof(XamDataGridLayoutAdapter))]
[Export(typeof(ILayoutContolAdapter))]
[ControlBinding(typeof(DataPresenterBase), typeof(GridLayoutElement))]
internal sealed class XamDataGridLayoutAdapter : ILayoutContolAdapter
{
	/// <summary>
	/// Reflection handle to Field's non-public Owner property; SaveLayout records a width only for
	/// fields where it reads a non-null value.
	/// </summary>
	static readonly PropertyInfo ownerAccessor = typeof(Field).GetProperty("Owner", BindingFlags.Instance | BindingFlags.NonPublic);

	#region ILayoutContolAdapter Members

	public void SaveLayout(FrameworkElement control, ConfigurationElement layoutElement)
	{
		var control1 = control as DataPresenterBase;
		if (control1 == null)
		{
			throw new ArgumentException(string.Empty, "control");
		}

		var layoutElement1 = layoutElement as GridLayoutElement;
		if (layoutElement1 == null)
		{
			throw new ArgumentException(string.Empty, "layoutElement");
		}

		layoutElement1.AutoFit = control1.AutoFitResolved;

		// Starts as every stored layout name; each live keyed layout strikes its own name, and
		// whatever survives is deleted only after the loop, at the end of the method.
		var obsoleteLayouts = new HashSet<string>();
		foreach (FieldLayoutElement item in layoutElement1.FieldLayouts)
		{
			obsoleteLayouts.Add(item.FieldLayoutName);
		}

		string fieldLayoutName = null;
		foreach (FieldLayout fieldLayout in control1.FieldLayouts)
		{
			fieldLayoutName = (string)fieldLayout.Key;
			// Layouts without a string key are neither saved nor struck from obsoleteLayouts.
			if (string.IsNullOrEmpty(fieldLayoutName))
			{
				continue;
			}

			if (obsoleteLayouts.Contains(fieldLayoutName))
			{
				obsoleteLayouts.Remove(fieldLayoutName);
			}

			var flElement = layoutElement1.FieldLayouts[fieldLayoutName];
			if (flElement == null)
			{
				flElement = new FieldLayoutElement();
				flElement.FieldLayoutName = fieldLayoutName;
				layoutElement1.FieldLayouts.Add(flElement);
			}

			// Same reconcile pattern for sorts: stored sort names not among the layout's current
			// sort descriptions are removed below.
			var unsortedFieldNames = new HashSet<string>();
			foreach (SortConfigElement item in flElement.SortedFields)
			{
				unsortedFieldNames.Add(item.FieldName);
			}

			if (fieldLayout.HasSortedFields)
			{
				string fieldName = null;
				SortConfigElement sortItem = null;
				foreach (var sortDescr in fieldLayout.SortedFields)
				{
					fieldName = sortDescr.FieldName;
					sortItem = flElement.SortedFields[fieldName];
					if (sortItem == null)
					{
						sortItem = new SortConfigElement();
						sortItem.FieldName = fieldName;
						flElement.SortedFields.Add(sortItem);
					}

					// Existing entries are overwritten, so a field whose sort direction flipped
					// keeps its stored entry with the new values.
					sortItem.Direction = sortDescr.Direction;
					sortItem.IsGroupBy = sortDescr.IsGroupBy;

					if (unsortedFieldNames.Contains(fieldName))
					{
						unsortedFieldNames.Remove(fieldName);
					}
				}
			}

			foreach (var item in unsortedFieldNames)
			{
				flElement.SortedFields.Remove(item);
			}

			// Same pattern for columns: stored columns the layout no longer has are dropped after
			// the field loop.
			var uselessFields = new HashSet<string>();
			foreach (ColumnElement item in flElement.Fields)
			{
				uselessFields.Add(item.FieldName);
			}

			if (fieldLayout.Fields.Count > 0)
			{
				string fieldName = null;
				ColumnElement fieldElement = null;
				foreach (var field in fieldLayout.Fields)
				{
					fieldName = field.Name;
					fieldElement = flElement.Fields[fieldName];
					if (fieldElement == null)
					{
						fieldElement = new ColumnElement();
						fieldElement.FieldName = field.Name;
						flElement.Fields.Add(fieldElement);
					}

					fieldElement.IsVisible = (field.Visibility == Visibility.Visible);
					// Owner is not indexed, so an empty index array is passed.
					object fieldOwner = ownerAccessor.GetValue(field, new object[0]);
					if (fieldOwner != null)
					{
						var width = field.CellWidthResolved;
						// Zero or NaN widths are stored as null, otherwise rounded to two places
						// with banker's rounding, e.g. 120.125 becomes 120.12.
						fieldElement.Width = DoubleComparison.IsZero(width) || DoubleComparison.IsNaN(width) ? (double?)null : Math.Round(width, 2, MidpointRounding.ToEven);
					}

					if (uselessFields.Contains(fieldName))
					{
						uselessFields.Remove(fieldName);
					}
				}
			}

			foreach (var fieldName in uselessFields)
			{
				flElement.Fields.Remove(fieldName);
			}
		}

		foreach (var layoutName in obsoleteLayouts)
		{
			layoutElement1.FieldLayouts.Remove(layoutName);
		}
	}

	public void ApplyLayout(FrameworkElement control, ConfigurationElement layoutElement)
	{
		var control1 = control as DataPresenterBase;
		if (control1 == null)
		{
			throw new ArgumentException(string.Empty, "control");
		}

		var layoutElement1 = layoutElement as GridLayoutElement;
		if (layoutElement1 == null)
		{
			throw new ArgumentException(string.Empty, "layoutElement");
		}

		foreach (FieldLayoutElement item in layoutElement1.FieldLayouts)
		{
			FieldLayout fl = null;
			// Stored layouts whose name the grid does not know are ignored.
			int index = control1.FieldLayouts.IndexOfKey(item.FieldLayoutName);
			if (index >= 0)
			{
				// A layout stored under this name is never applied, even though SaveLayout can
				// write one.
				var field = "(Default)";
				if (item.FieldLayoutName != field)
				{
					fl = control1.FieldLayouts[index];
					// Sorts are cleared and re-added in stored order, so that order becomes the
					// sort priority; sort entries naming absent fields are dropped.
					fl.SortedFields.Clear();
					foreach (SortConfigElement sortItem in item.SortedFields)
					{
						index = fl.Fields.IndexOf(sortItem.FieldName);
						if (index >= 0)
						{
							var sortDescr = new FieldSortDescription();
							sortDescr.FieldName = sortItem.FieldName;
							sortDescr.Direction = sortItem.Direction;
							sortDescr.IsGroupBy = sortItem.IsGroupBy;
							fl.SortedFields.Add(sortDescr);
						}
					}

					foreach (ColumnElement fieldItem in item.Fields)
					{
						// An ArgumentException from one field is swallowed so the remaining fields
						// are still applied.
						try
						{
							index = fl.Fields.IndexOf(fieldItem.FieldName);
							if (index >= 0)
							{
								var ixamField = fl.Fields[index];
								ixamField.Visibility = fieldItem.IsVisible ? Visibility.Visible : Visibility.Collapsed;
								// A null stored width leaves the field's current widths as they
								// are; otherwise label and cell get the same width.
								if (fieldItem.Width.HasValue)
								{
									ixamField.Settings.LabelWidth = (fieldItem.Width ?? double.NaN);
									ixamField.Settings.CellWidth = (fieldItem.Width ?? double.NaN);
								}
							}
						}
						catch (ArgumentException)
						{
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Stored layouts need no migration here; the same element is returned.
	/// </summary>
	public ConfigurationElement ConvertLayout(ConfigurationElement layoutElement)
	{
		return layoutElement;
	}

	#endregion
}
