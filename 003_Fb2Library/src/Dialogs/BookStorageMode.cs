/*
 * A storage choice with an id and title. Only IsEnabled raises a change notification, so bound
 * views see changes to it alone.
 */
using Fb2Library.ViewModels;

namespace Fb2Library.Dialogs
{
	public sealed class BookStorageMode : ViewModelBase
	{
		private bool isEnabled;
		private int id;
		private string title;

		public BookStorageMode()
		{
			// New modes start enabled.
			isEnabled = true;
		}

		public int Id
		{
			get { return id; }
			set { id = value; }
		}

		public string Title
		{
			get { return title; }
			set { title = value; }
		}

		public bool IsEnabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled != value)
				{
					isEnabled = value;
					OnPropertyChanged(@"IsEnabled");
				}
			}
		}
	}
}
