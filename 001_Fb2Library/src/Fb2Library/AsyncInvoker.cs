using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Fb2Library
{
	/// <summary>
	/// An operation queued by StartOperationAsync. It runs on the queue's worker thread, off the
	/// UI thread, and its result or exception completes the task.
	/// </summary>
	internal sealed class AsyncInvoker<T> : DispatcherWorkItem
	{
		private readonly Func<T> operation;
		private readonly TaskCompletionSource<T> completion;

		public AsyncInvoker(Func<T> operation, TaskCompletionSource<T> completion)
		{
			this.operation = operation;
			this.completion = completion;
		}

		public override void RunOnDispatcher(Dispatcher dispatcher)
		{
			try
			{
				completion.SetResult(operation());
			}
			catch (Exception ex)
			{
				completion.SetException(ex);
			}
		}
	}
}
