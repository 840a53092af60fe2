/*
 * Shows the author a navigation target carries and copies that author's name. Setting Target makes
 * the author the page's data context, and the Copy handlers read it back from there, so Copy is
 * enabled only while an Author is shown.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fb2Library.Entities;

namespace Fb2Library
{
	/// <summary>
	/// The metadata of the author the authors page navigates here with (a NavigationEntity); Copy puts the author's
	/// name on the clipboard.
	/// </summary>
	[Export(typeof(Page)), PageMetadata(SourcePath, MaxOccurs = 1, IsClosable = true)]
	public partial class AuthorMetadataView : Page, INavigableView
	{
		public const string SourcePath = "/AuthorMetadataView.xaml";

		private NavigationTarget target;

		public AuthorMetadataView()
		{
			InitializeComponent();
		}

		public NavigationTarget Target
		{
			get { return target; }
			set
			{
				target = value;
				NavigationEntity entity = value as NavigationEntity;
				// Any other target clears the data context, which disables Copy.
				DataContext = entity != null ? entity.Author : null;
			}
		}

		private Author Author
		{
			get { return DataContext as Author; }
		}

		public void Refresh()
		{
		}

		public void Activate()
		{
		}

		public void Deactivate()
		{
		}

		private void OnCopyCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = Author != null;
			e.Handled = true;
		}

		private void OnCopyExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Author author = Author;
			// DisplayName first, then FullName; with both null an empty string is copied rather
			// than null.
			Clipboard.SetText(author.DisplayName ?? author.FullName ?? string.Empty);
			e.Handled = true;
		}
	}
}
