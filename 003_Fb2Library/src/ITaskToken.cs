using System;
using System.ComponentModel;

namespace Fb2Library
{
	/// <summary>
	/// Progress of one long task. A sub-task started with BeginTask covers tickCount units of its
	/// parent; Dispose ends the task.
	/// </summary>
	public interface ITaskToken : INotifyPropertyChanged, IDisposable
	{
		event EventHandler TaskCompleted;

		/// <summary>
		/// Raised when the task is cancelled, by the user or by IsTaskCanceled.
		/// </summary>
		event EventHandler<EventArgs> TaskCanceled;

		bool CancellationPending { get; }

		bool IsTaskCanceled { get; set; }

		string CurrentOperation { get; set; }

		/// <summary>
		/// The part done, from 0 to 1.
		/// </summary>
		double CompleteRatio { get; set; }

		ITaskToken BeginTask(object header, int totalWork, int tickCount);

		void Step(int work);

		void ReportProgress(double progress);

		void EndTask();

		/// <summary>
		/// Asks the task to stop; the same as setting IsTaskCanceled.
		/// </summary>
		void Cancel();
	}
}
