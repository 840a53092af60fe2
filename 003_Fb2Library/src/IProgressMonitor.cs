/*
 * Starts named tasks, modal or not and optionally cancelable, each with a work total, and returns
 * an ITaskToken.
 */
namespace Fb2Library
{
	public interface IProgressMonitor
	{
		ITaskToken BeginTask(string name, int totalWork, bool cancelable);

		ITaskToken BeginModalTask(string name, int totalWork, bool cancelable);
	}
}
