// Stand-in for Infragistics' fields and field layouts (not served here): the members Fb2Library's
// C# and XAML set, bind and read; nothing is laid out from them.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Markup;

namespace Infragistics.Windows.DataPresenter
{
	public class Field : DependencyObject
	{
		public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(Field), new PropertyMetadata(Visibility.Visible));

		public Field()
		{
			Settings = new FieldSettings();
		}

		public string Name { get; set; }
		public FieldSettings Settings { get; set; }
		public FieldLayout Owner { get; internal set; }

		public Visibility Visibility
		{
			get { return (Visibility)GetValue(VisibilityProperty); }
			set { SetValue(VisibilityProperty, value); }
		}

		public Visibility VisibilityResolved
		{
			get { return Visibility; }
		}

		/// <summary>
		/// NaN unless CellWidth was set, as nothing is laid out; the library resolves an actual
		/// width.
		/// </summary>
		public double CellWidthResolved
		{
			get { return Settings.CellWidth; }
		}

		/// <summary>
		/// Fixed at true, whatever the settings say; the library resolves it from the field and
		/// layout settings.
		/// </summary>
		public bool AllowGroupByResolved
		{
			get { return true; }
		}

		/// <summary>
		/// Only the field's index in Fields: row and column settings and fields the user moved are
		/// not reflected, unlike the library.
		/// </summary>
		public FieldPosition ActualPosition
		{
			get { return new FieldPosition(Owner != null ? Owner.Fields.IndexOf(this) : 0); }
		}
	}

	public struct FieldPosition
	{
		public FieldPosition(int column)
			: this()
		{
			Column = column;
		}

		public int Column { get; private set; }
	}

	public class FieldSettings : DependencyObject
	{
		public static readonly DependencyProperty CellWidthProperty = DependencyProperty.Register("CellWidth", typeof(double), typeof(FieldSettings), new PropertyMetadata(double.NaN));
		public static readonly DependencyProperty LabelWidthProperty = DependencyProperty.Register("LabelWidth", typeof(double), typeof(FieldSettings), new PropertyMetadata(double.NaN));
		public static readonly DependencyProperty AllowResizeProperty = DependencyProperty.Register("AllowResize", typeof(bool?), typeof(FieldSettings), new PropertyMetadata(null));

		public double CellWidth
		{
			get { return (double)GetValue(CellWidthProperty); }
			set { SetValue(CellWidthProperty, value); }
		}

		public double LabelWidth
		{
			get { return (double)GetValue(LabelWidthProperty); }
			set { SetValue(LabelWidthProperty, value); }
		}

		public bool? AllowResize
		{
			get { return (bool?)GetValue(AllowResizeProperty); }
			set { SetValue(AllowResizeProperty, value); }
		}
	}

	public class FieldCollection : ObservableCollection<Field>
	{
		private readonly FieldLayout owner;

		internal FieldCollection(FieldLayout owner)
		{
			this.owner = owner;
		}

		public Field this[string name]
		{
			get { return this.FirstOrDefault(f => f.Name == name); }
		}

		public int IndexOf(string name)
		{
			return IndexOf(this[name]);
		}

		protected override void InsertItem(int index, Field item)
		{
			item.Owner = owner;
			base.InsertItem(index, item);
		}
	}

	[ContentProperty("Fields")]
	public class FieldLayout : DependencyObject
	{
		public FieldLayout()
		{
			Fields = new FieldCollection(this);
			SortedFields = new FieldSortDescriptionCollection();
		}

		public object Key { get; set; }
		public FieldCollection Fields { get; }
		public FieldSortDescriptionCollection SortedFields { get; }
		public DataPresenterBase DataPresenter { get; internal set; }

		public bool HasSortedFields
		{
			get { return SortedFields.Count > 0; }
		}

		public Field PrimaryField
		{
			get { return Fields.Count > 0 ? Fields[0] : null; }
		}

		public Field ScrollTipField { get; set; }
	}

	public class FieldLayoutCollection : ObservableCollection<FieldLayout>
	{
		private readonly DataPresenterBase owner;

		internal FieldLayoutCollection(DataPresenterBase owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// As the grid makes a layout for data it has none for, a key no layout has gets a new, empty one.
		/// </summary>
		public FieldLayout this[string key]
		{
			get
			{
				FieldLayout layout = this.FirstOrDefault(l => Equals(l.Key, key));
				if (layout == null)
				{
					layout = new FieldLayout { Key = key };
					Add(layout);
				}
				return layout;
			}
		}

		public int IndexOfKey(object key)
		{
			return IndexOf(this.FirstOrDefault(l => Equals(l.Key, key)));
		}

		protected override void InsertItem(int index, FieldLayout item)
		{
			item.DataPresenter = owner;
			base.InsertItem(index, item);
		}
	}

	public class FieldSortDescription
	{
		public FieldSortDescription()
		{
		}

		public FieldSortDescription(string fieldName, ListSortDirection direction, bool isGroupBy)
		{
			FieldName = fieldName;
			Direction = direction;
			IsGroupBy = isGroupBy;
		}

		public string FieldName { get; set; }
		public ListSortDirection Direction { get; set; }
		public bool IsGroupBy { get; set; }
	}

	public class FieldSortDescriptionCollection : ObservableCollection<FieldSortDescription>
	{
		public FieldSortDescription this[Field field]
		{
			get { return this.FirstOrDefault(d => d.FieldName == field.Name); }
		}

		public bool Contains(Field field)
		{
			return this[field] != null;
		}
	}

	public enum GroupByAreaLocation
	{
		None,
		AboveDataArea
	}
}
