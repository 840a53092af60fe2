namespace Fb2Library.Dialogs
{
	/// <summary>
	/// The progress dialog of a collection update: the download and import of each update file.
	/// </summary>
	public class UpdateMonitorDialog : ProgressMonitorDialog
	{
	}
}
