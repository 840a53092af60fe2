// Stand-in for the Vista-style folder browser (Ookii-style; not served here): the members Fb2Library
// sets and reads, shown through the Windows Forms folder browser.
using System.Windows;

namespace Fb2Library.Dialogs
{
	public class VistaFolderBrowserDialog
	{
		public string Description { get; set; }
		public bool UseDescriptionForTitle { get; set; }
		public bool ShowNewFolderButton { get; set; }
		public string SelectedPath { get; set; }

		public bool? ShowDialog(Window owner)
		{
			using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
			{
				dialog.Description = Description;
				dialog.ShowNewFolderButton = ShowNewFolderButton;
				dialog.SelectedPath = SelectedPath ?? string.Empty;
				if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
				{
					return false;
				}
				SelectedPath = dialog.SelectedPath;
				return true;
			}
		}
	}
}
