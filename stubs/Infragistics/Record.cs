// Stand-in for Infragistics' records (not served here): a data record holds the item it was made
// for; selection and activation go through the owning grid, as Fb2Library's commands read them.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Infragistics.Windows.DataPresenter
{
	/// <summary>
	/// The library has further record kinds, such as group-by records; this stub only ever makes
	/// DataRecords.
	/// </summary>
	public enum RecordType
	{
		DataRecord,
		ExpandableFieldRecord
	}

	public abstract class Record
	{
		private bool isSelected;

		internal Record(DataPresenterBase dataPresenter, RecordCollectionBase parentCollection, FieldLayout fieldLayout)
		{
			DataPresenter = dataPresenter;
			ParentCollection = parentCollection;
			FieldLayout = fieldLayout;
		}

		public abstract RecordType RecordType { get; }
		public DataPresenterBase DataPresenter { get; private set; }
		public RecordCollectionBase ParentCollection { get; private set; }
		public FieldLayout FieldLayout { get; private set; }
		public Record ParentRecord { get; internal set; }
		/// <summary>
		/// A plain flag here: setting it neither creates nor shows child records, and the stub
		/// never fills ChildRecords.
		/// </summary>
		public bool IsExpanded { get; set; }

		public virtual bool HasChildren
		{
			get { return false; }
		}

		public int Index
		{
			get { return ParentCollection.IndexOf(this); }
		}

		public int NestingDepth
		{
			get { return ParentRecord != null ? ParentRecord.NestingDepth + 1 : 0; }
		}

		public DataRecord ParentDataRecord
		{
			get
			{
				Record parent = ParentRecord;
				while (parent != null && !(parent is DataRecord))
				{
					parent = parent.ParentRecord;
				}
				return (DataRecord)parent;
			}
		}

		internal void SetSelected(bool value)
		{
			isSelected = value;
		}

		public bool IsSelected
		{
			get { return isSelected; }
			set
			{
				if (isSelected == value)
				{
					return;
				}
				if (value)
				{
					DataPresenter.SelectedItems.Records.Add(this);
				}
				else
				{
					DataPresenter.SelectedItems.Records.Remove(this);
				}
			}
		}
	}

	public class DataRecord : Record
	{
		internal DataRecord(DataPresenterBase dataPresenter, RecordCollectionBase parentCollection, FieldLayout fieldLayout, object dataItem)
			: base(dataPresenter, parentCollection, fieldLayout)
		{
			DataItem = dataItem;
			Cells = new CellCollection(this);
			ChildRecords = new ExpandableFieldRecordCollection();
		}

		public override RecordType RecordType
		{
			get { return RecordType.DataRecord; }
		}

		public object DataItem { get; private set; }
		public CellCollection Cells { get; }
		public ExpandableFieldRecordCollection ChildRecords { get; }

		public override bool HasChildren
		{
			get { return ChildRecords.Count > 0; }
		}

		/// <summary>
		/// Gives the raw value's ToString, not the formatted display text the library's grid shows.
		/// It is null for a null value or when the data item has no property named like the field.
		/// </summary>
		public string GetCellText(Field field)
		{
			object value = Cells[field.Name].Value;
			return value != null ? value.ToString() : null;
		}
	}

	public class ExpandableFieldRecord : Record
	{
		internal ExpandableFieldRecord(DataPresenterBase dataPresenter, RecordCollectionBase parentCollection, FieldLayout fieldLayout)
			: base(dataPresenter, parentCollection, fieldLayout)
		{
			ChildRecords = new RecordCollection();
		}

		public override RecordType RecordType
		{
			get { return RecordType.ExpandableFieldRecord; }
		}

		public RecordCollectionBase ChildRecords { get; }

		public override bool HasChildren
		{
			get { return ChildRecords.Count > 0; }
		}
	}

	public class Cell
	{
		private readonly DataRecord record;
		private readonly string fieldName;

		internal Cell(DataRecord record, string fieldName)
		{
			this.record = record;
			this.fieldName = fieldName;
		}

		/// <summary>
		/// The value of the data item's property named like the field.
		/// </summary>
		public object Value
		{
			get
			{
				PropertyDescriptor property = Property;
				return property != null ? property.GetValue(record.DataItem) : null;
			}
			set
			{
				PropertyDescriptor property = Property;
				if (property != null)
				{
					property.SetValue(record.DataItem, value);
				}
			}
		}

		private PropertyDescriptor Property
		{
			get { return record.DataItem != null ? TypeDescriptor.GetProperties(record.DataItem)[fieldName] : null; }
		}
	}

	public class CellCollection
	{
		private readonly DataRecord record;

		internal CellCollection(DataRecord record)
		{
			this.record = record;
		}

		public Cell this[string fieldName]
		{
			get { return new Cell(record, fieldName); }
		}
	}

	public abstract class RecordCollectionBase : IEnumerable<Record>
	{
		private readonly List<Record> records = new List<Record>();

		public int Count
		{
			get { return records.Count; }
		}

		public Record this[int index]
		{
			get { return records[index]; }
		}

		public int IndexOf(Record record)
		{
			return records.IndexOf(record);
		}

		internal void Add(Record record)
		{
			records.Add(record);
		}

		internal void Clear()
		{
			records.Clear();
		}

		public IEnumerator<Record> GetEnumerator()
		{
			return records.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class RecordCollection : RecordCollectionBase
	{
	}

	public class ExpandableFieldRecordCollection : RecordCollectionBase
	{
	}

	public class SelectedRecordCollection : ObservableCollection<Record>
	{
		protected override void InsertItem(int index, Record item)
		{
			item.SetSelected(true);
			base.InsertItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			this[index].SetSelected(false);
			base.RemoveItem(index);
		}

		protected override void ClearItems()
		{
			foreach (Record record in this)
			{
				record.SetSelected(false);
			}
			base.ClearItems();
		}
	}

	public class SelectedItemHolder
	{
		internal SelectedItemHolder()
		{
			Records = new SelectedRecordCollection();
		}

		public SelectedRecordCollection Records { get; }
	}
}
