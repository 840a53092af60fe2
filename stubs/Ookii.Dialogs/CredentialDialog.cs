// Stand-in for the Vista-style credential dialog (Ookii-style; not served here): the members
// Fb2Library sets and reads. It shows nothing and answers as a dialog the user cancelled.
using System.Windows;

namespace Fb2Library.Dialogs
{
	public class CredentialDialog
	{
		public string WindowTitle { get; set; }
		public string Target { get; set; }
		public string UserName { get; set; }
		public string Password { get; set; }
		public bool ShowSaveCheckBox { get; set; }
		public bool ShowUIForSavedCredentials { get; set; }
		public bool UseApplicationInstanceCredentialCache { get; set; }

		public bool ShowDialog(Window owner)
		{
			return false;
		}
	}
}
