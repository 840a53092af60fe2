/*
 * Maps a task dialog icon to a matching Windows system icon and turns that icon's handle into an
 * image source WPF can draw.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Fb2Library.Dialogs
{
	/// <summary>
	/// Gives the system icon that stands for a task dialog icon.
	/// </summary>
	public static class TaskDialogIconConverter
	{
		public static ImageSource ConvertFrom(TaskDialogIcon icon)
		{
			Icon systemIcon;
			switch (icon)
			{
				case TaskDialogIcon.Warning:
					systemIcon = SystemIcons.Warning;
					break;
				case TaskDialogIcon.Error:
					systemIcon = SystemIcons.Error;
					break;
				case TaskDialogIcon.Information:
					systemIcon = SystemIcons.Information;
					break;
				case TaskDialogIcon.Question:
					systemIcon = SystemIcons.Question;
					break;
				// All three shield variants share the one system shield icon.
				case TaskDialogIcon.Shield:
				case TaskDialogIcon.SecurityWarning:
				case TaskDialogIcon.SecurityShieldBlue:
					systemIcon = SystemIcons.Shield;
					break;
				// Any other value gives null, and the dialog then lays out its header with no
				// icon.
				default:
					return null;
			}
			// An empty rectangle takes the whole icon at its own size.
			return Imaging.CreateBitmapSourceFromHIcon(systemIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
		}
	}
}
