/*
 * Settings for a pattern-editing dialog shown over an owner, carrying the pattern, label and
 * title, and the TaskDialogResult it ends with.
 */
using System.Security;
using System.Windows;

namespace Fb2Library.Dialogs
{
	public interface IPatternEditorDialog
	{
		string Pattern { get; set; }
		string Label { get; set; }

		DependencyObject Owner { get; set; }

		string Title { get; set; }

		TaskDialogResult Result { get; }

		[SecurityCritical]
		void Show();
	}
}
