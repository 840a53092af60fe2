/*
 * Runs a dialog, or a synchronous function, so that the caller awaits its result as a task.
 */
using System;
using System.Threading.Tasks;
using Fb2Library.Dialogs;

namespace Fb2Library.Services
{
	public interface IAsyncManager
	{
		Task<TaskDialogResult> ShowDialogAsync(TaskDialog dialog);
		Task<T> StartOperationAsync<T>(Func<T> operation);
	}
}
