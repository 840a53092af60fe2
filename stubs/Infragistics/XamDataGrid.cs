// Stand-in for Infragistics' XamDataGrid (not served here): a plain WPF Control that makes one
// DataRecord per item of DataSource, so ActiveRecord, Records, SelectedItems.Records and
// DataRecord.DataItem hold what the code put in; nothing is drawn, sorted or grouped.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DataPresenter.Events;

namespace Infragistics.Windows.DataPresenter
{
	public static class DataPresenterCommands
	{
		public static readonly RoutedCommand ClearAllSelected = new RoutedCommand("ClearAllSelected", typeof(DataPresenterCommands));
		public static readonly RoutedCommand RecordNext = new RoutedCommand("RecordNext", typeof(DataPresenterCommands));
		public static readonly RoutedCommand RecordPrevious = new RoutedCommand("RecordPrevious", typeof(DataPresenterCommands));
	}

	public abstract class DataPresenterBase : Control
	{
		public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(IEnumerable), typeof(DataPresenterBase), new PropertyMetadata(null, OnDataSourceChanged));
		public static readonly DependencyProperty AutoFitProperty = DependencyProperty.Register("AutoFit", typeof(bool?), typeof(DataPresenterBase), new PropertyMetadata(null));
		public static readonly DependencyProperty GroupByAreaLocationProperty = DependencyProperty.Register("GroupByAreaLocation", typeof(GroupByAreaLocation), typeof(DataPresenterBase), new PropertyMetadata(GroupByAreaLocation.AboveDataArea));

		private readonly RecordCollection records = new RecordCollection();
		private Record activeRecord;

		protected DataPresenterBase()
		{
			FieldLayouts = new FieldLayoutCollection(this);
			SelectedItems = new SelectedItemHolder();
		}

		public event EventHandler<RecordActivatedEventArgs> RecordActivated;
		public event EventHandler<RecordActivatedEventArgs> ActiveRecordChanged;
		public event EventHandler<InitializeRecordEventArgs> InitializeRecord;
		public event EventHandler<ExecutingCommandEventArgs> ExecutingCommand;
		public event EventHandler<FieldLayoutInitializedEventArgs> FieldLayoutInitialized;
		public event EventHandler<AssigningFieldLayoutToItemEventArgs> AssigningFieldLayoutToItem;

		public IEnumerable DataSource
		{
			get { return (IEnumerable)GetValue(DataSourceProperty); }
			set { SetValue(DataSourceProperty, value); }
		}

		public bool? AutoFit
		{
			get { return (bool?)GetValue(AutoFitProperty); }
			set { SetValue(AutoFitProperty, value); }
		}

		public bool AutoFitResolved
		{
			get { return AutoFit ?? false; }
		}

		public GroupByAreaLocation GroupByAreaLocation
		{
			get { return (GroupByAreaLocation)GetValue(GroupByAreaLocationProperty); }
			set { SetValue(GroupByAreaLocationProperty, value); }
		}

		public FieldLayoutCollection FieldLayouts { get; }
		public SelectedItemHolder SelectedItems { get; }

		public RecordCollectionBase Records
		{
			get { return records; }
		}

		/// <summary>
		/// Null unless a template puts a GridViewPanel in the grid's visual tree, as the library's
		/// own grid template does.
		/// </summary>
		public IScrollInfo ScrollInfo
		{
			get { return Utilities.GetDescendantFromType(this, typeof(GridViewPanel), true) as IScrollInfo; }
		}

		public Record ActiveRecord
		{
			get { return activeRecord; }
			set
			{
				if (activeRecord == value)
				{
					return;
				}
				activeRecord = value;
				if (value != null && RecordActivated != null)
				{
					RecordActivated(this, new RecordActivatedEventArgs(value));
				}
				if (ActiveRecordChanged != null)
				{
					ActiveRecordChanged(this, new RecordActivatedEventArgs(value));
				}
			}
		}

		/// <summary>
		/// The recursive argument is ignored: only top-level records are searched, while the
		/// library also searches child records when it is true.
		/// </summary>
		public DataRecord GetRecordFromDataItem(object dataItem, bool recursive)
		{
			foreach (Record record in records)
			{
				DataRecord dataRecord = record as DataRecord;
				if (dataRecord != null && Equals(dataRecord.DataItem, dataItem))
				{
					return dataRecord;
				}
			}
			return null;
		}

		/// <summary>
		/// Only the three commands declared above act here; any other command does nothing and
		/// returns false once the ExecutingCommand handlers have run.
		/// </summary>
		public bool ExecuteCommand(RoutedCommand command)
		{
			ExecutingCommandEventArgs args = new ExecutingCommandEventArgs(command);
			if (ExecutingCommand != null)
			{
				ExecutingCommand(this, args);
			}
			if (args.Cancel)
			{
				return false;
			}
			int index = activeRecord != null ? records.IndexOf(activeRecord) : -1;
			if (command == DataPresenterCommands.ClearAllSelected)
			{
				SelectedItems.Records.Clear();
			}
			else if (command == DataPresenterCommands.RecordNext && index + 1 < records.Count)
			{
				ActiveRecord = records[index + 1];
			}
			else if (command == DataPresenterCommands.RecordPrevious && index > 0)
			{
				ActiveRecord = records[index - 1];
			}
			else
			{
				return false;
			}
			return true;
		}

		private static void OnDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DataPresenterBase presenter = (DataPresenterBase)d;
			INotifyCollectionChanged oldSource = e.OldValue as INotifyCollectionChanged;
			if (oldSource != null)
			{
				oldSource.CollectionChanged -= presenter.OnDataSourceCollectionChanged;
			}
			INotifyCollectionChanged newSource = e.NewValue as INotifyCollectionChanged;
			if (newSource != null)
			{
				newSource.CollectionChanged += presenter.OnDataSourceCollectionChanged;
			}
			presenter.CreateRecords();
		}

		/// <summary>
		/// Any change, even a single add, rebuilds every record. Record objects taken before the
		/// change are then no longer in Records, whereas the library's grid keeps its records
		/// across such changes.
		/// </summary>
		private void OnDataSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			CreateRecords();
		}

		/// <summary>
		/// Makes one DataRecord per item, each with the field layout the AssigningFieldLayoutToItem
		/// handlers choose (the first layout by default); a record that was active or selected and
		/// whose item is still there stays so.
		/// </summary>
		private void CreateRecords()
		{
			Record oldActive = activeRecord;
			ArrayList oldSelected = new ArrayList();
			foreach (Record record in SelectedItems.Records)
			{
				oldSelected.Add(((DataRecord)record).DataItem);
			}
			SelectedItems.Records.Clear();
			records.Clear();
			activeRecord = null;
			if (DataSource == null)
			{
				return;
			}
			ArrayList initializedLayouts = new ArrayList();
			foreach (object item in DataSource)
			{
				// With no layout defined, each record gets a null FieldLayout and no fields are
				// generated from the item's properties, where the library's grid builds a layout
				// for them.
				AssigningFieldLayoutToItemEventArgs assigning = new AssigningFieldLayoutToItemEventArgs(item, DataSource, FieldLayouts.Count > 0 ? FieldLayouts[0] : null);
				if (AssigningFieldLayoutToItem != null)
				{
					AssigningFieldLayoutToItem(this, assigning);
				}
				if (assigning.FieldLayout != null && !initializedLayouts.Contains(assigning.FieldLayout))
				{
					initializedLayouts.Add(assigning.FieldLayout);
					if (FieldLayoutInitialized != null)
					{
						FieldLayoutInitialized(this, new FieldLayoutInitializedEventArgs(assigning.FieldLayout));
					}
				}
				DataRecord dataRecord = new DataRecord(this, records, assigning.FieldLayout, item);
				records.Add(dataRecord);
				if (InitializeRecord != null)
				{
					InitializeRecord(this, new InitializeRecordEventArgs(dataRecord));
				}
				if (oldSelected.Contains(item))
				{
					dataRecord.IsSelected = true;
				}
				if (oldActive is DataRecord && Equals(((DataRecord)oldActive).DataItem, item))
				{
					activeRecord = dataRecord;
				}
			}
		}
	}

	public class XamDataGrid : DataPresenterBase
	{
	}
}
