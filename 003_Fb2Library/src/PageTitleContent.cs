using System.ComponentModel;

namespace Fb2Library
{
	/// <summary>
	/// A page's title as its tab shows it: the text and whether the page holds unsaved changes.
	/// </summary>
	public class PageTitleContent : INotifyPropertyChanged
	{
		private string title;
		private bool isModified;

		public event PropertyChangedEventHandler PropertyChanged;

		public string Title
		{
			get { return title; }
			set
			{
				if (title != value)
				{
					title = value;
					OnPropertyChanged("Title");
				}
			}
		}

		public bool IsModified
		{
			get { return isModified; }
			set
			{
				if (isModified != value)
				{
					isModified = value;
					OnPropertyChanged("IsModified");
				}
			}
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
