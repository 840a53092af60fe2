/*
 * A progress monitor that can itself be shown and closed as a dialog.
 */
namespace Fb2Library
{
	public interface IProgressMonitorDialog : IProgressMonitor
	{
		void Show();
		void Close();
	}
}
