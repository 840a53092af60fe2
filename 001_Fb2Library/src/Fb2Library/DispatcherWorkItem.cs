using System.Windows.Threading;

namespace Fb2Library
{
	/// <summary>
	/// A request the main window's queues hand, one at a time, from their worker thread to the
	/// window's dispatcher: a dialog, a notification or an operation.
	/// </summary>
	public abstract class DispatcherWorkItem
	{
		public abstract void RunOnDispatcher(Dispatcher dispatcher);
	}
}
