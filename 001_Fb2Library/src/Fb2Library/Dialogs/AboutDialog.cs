using System.Reflection;
using System.Windows.Navigation;

namespace Fb2Library.Dialogs
{
	/// <summary>
	/// The About box: the program's title and version. The main frame's navigation service is
	/// handed in by the window; the box shows no links that would use it.
	/// </summary>
	public class AboutDialog : TaskDialog
	{
		public AboutDialog(NavigationService navigationService)
		{
			Title = ApplicationInfo.Instance.Title;
			Header = ApplicationInfo.Instance.Title;
			Content = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.OK));
		}
	}
}
