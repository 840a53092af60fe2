using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using Fb2Library.Dialogs;

namespace Fb2Library
{
	/// <summary>
	/// A dialog queued by ShowDialogAsync: shown modally on the dispatcher, so queued dialogs
	/// follow one another; its result, or the error showing it raised, completes the task.
	/// </summary>
	internal sealed class DialogOperation : DispatcherWorkItem
	{
		private readonly TaskDialog dialog;
		private readonly TaskCompletionSource<TaskDialogResult> completion;

		public DialogOperation(TaskDialog dialog, TaskCompletionSource<TaskDialogResult> completion)
		{
			this.dialog = dialog;
			this.completion = completion;
		}

		public override void RunOnDispatcher(Dispatcher dispatcher)
		{
			dispatcher.Invoke(new Action(() =>
			{
				try
				{
					dialog.Show();
					completion.SetResult(dialog.Result);
				}
				catch (Exception ex)
				{
					completion.SetException(ex);
				}
			}));
		}
	}
}
