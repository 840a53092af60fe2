using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Fb2Library.Dialogs;
using Fb2Library.Services;

namespace Fb2Library
{
	/// <summary>
	/// A notification shown in the main window until one of its buttons closes it. It goes
	/// through the window's low priority queue; Presenter puts it in the window's list on the
	/// dispatcher, and closing it completes the task ShowNotification returned.
	/// </summary>
	public class NotificationData : DispatcherWorkItem
	{
		private readonly TaskCompletionSource<TaskDialogResult> completion;
		private readonly ReadOnlyCollection<TaskDialogButtonData> buttons;

		public NotificationData(TaskCompletionSource<TaskDialogResult> completion, IEnumerable<TaskDialogButtonData> buttons)
		{
			this.completion = completion;
			this.buttons = new ReadOnlyCollection<TaskDialogButtonData>(buttons.ToList());
		}

		public NotificationSeverity Severity { get; set; }

		public NotificationScope Scope { get; set; }

		public object Header { get; set; }

		public object Content { get; set; }

		public ReadOnlyCollection<TaskDialogButtonData> Buttons
		{
			get { return buttons; }
		}

		/// <summary>
		/// Shows the notification in the window; set by the window that queues it.
		/// </summary>
		public Action Presenter { get; set; }

		public override void RunOnDispatcher(Dispatcher dispatcher)
		{
			if (Presenter != null)
			{
				dispatcher.Invoke(Presenter);
			}
		}

		/// <summary>
		/// Closes the notification with the button pressed; null when it is closed otherwise.
		/// </summary>
		public void Close(TaskDialogButtonData button)
		{
			completion.TrySetResult(new TaskDialogResult(button, false));
		}

		public void Close()
		{
			Close(null);
		}
	}
}
