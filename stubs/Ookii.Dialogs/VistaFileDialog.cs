// Stand-in for the Vista-style file dialogs (Ookii-style; not served here): the members Fb2Library
// sets and reads, shown through WPF's own Microsoft.Win32 file dialogs.
using System.Windows;

namespace Fb2Library.Dialogs
{
	public abstract class VistaFileDialog
	{
		public string Title { get; set; }
		public string Filter { get; set; }
		public string FileName { get; set; }
		public string DefaultExt { get; set; }
		public bool CheckFileExists { get; set; }
		public bool CheckPathExists { get; set; }

		protected abstract Microsoft.Win32.FileDialog CreateDialog();

		public bool? ShowDialog(Window owner)
		{
			// Ookii's class has more settings, such as InitialDirectory, but this stub copies only
			// these six to the dialog.
			Microsoft.Win32.FileDialog dialog = CreateDialog();
			dialog.Title = Title;
			dialog.Filter = Filter;
			dialog.FileName = FileName;
			dialog.DefaultExt = DefaultExt;
			dialog.CheckFileExists = CheckFileExists;
			dialog.CheckPathExists = CheckPathExists;
			bool? result = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
			if (result == true)
			{
				FileName = dialog.FileName;
			}
			return result;
		}
	}

	public class VistaOpenFileDialog : VistaFileDialog
	{
		protected override Microsoft.Win32.FileDialog CreateDialog()
		{
			return new Microsoft.Win32.OpenFileDialog();
		}
	}

	public class VistaSaveFileDialog : VistaFileDialog
	{
		public bool OverwritePrompt { get; set; }

		protected override Microsoft.Win32.FileDialog CreateDialog()
		{
			return new Microsoft.Win32.SaveFileDialog { OverwritePrompt = OverwritePrompt };
		}
	}
}
