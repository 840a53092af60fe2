// Stand-in for Infragistics' data presenter event arguments (not served here): the members
// Fb2Library's handlers read and set.
using System.Collections;
using System.Windows;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;

namespace Infragistics.Windows.Controls.Events
{
	public class ExecutingCommandEventArgs : RoutedEventArgs
	{
		public ExecutingCommandEventArgs(RoutedCommand command)
		{
			Command = command;
		}

		public RoutedCommand Command { get; private set; }
		public bool Cancel { get; set; }
	}
}

namespace Infragistics.Windows.DataPresenter.Events
{
	public class RecordActivatedEventArgs : RoutedEventArgs
	{
		public RecordActivatedEventArgs(Record record)
		{
			Record = record;
		}

		public Record Record { get; private set; }
	}

	public class InitializeRecordEventArgs : RoutedEventArgs
	{
		public InitializeRecordEventArgs(Record record)
		{
			Record = record;
		}

		public Record Record { get; private set; }
	}

	public class FieldLayoutInitializedEventArgs : RoutedEventArgs
	{
		public FieldLayoutInitializedEventArgs(FieldLayout fieldLayout)
		{
			FieldLayout = fieldLayout;
		}

		public FieldLayout FieldLayout { get; private set; }
	}

	public class AssigningFieldLayoutToItemEventArgs : RoutedEventArgs
	{
		public AssigningFieldLayoutToItemEventArgs(object item, IEnumerable containingList, FieldLayout fieldLayout)
		{
			Item = item;
			ContainingList = containingList;
			FieldLayout = fieldLayout;
		}

		public object Item { get; private set; }
		public IEnumerable ContainingList { get; private set; }
		public FieldLayout FieldLayout { get; set; }
	}
}
