using System;
using System.ComponentModel;
using System.Windows.Navigation;

namespace Fb2Library
{
	/// <summary>
	/// What the main frame navigates to: the view's URI and an optional parameter (a filter, or
	/// the target navigated from). Page is the view instance once the frame has one.
	/// </summary>
	public class NavigationTarget : INotifyPropertyChanged
	{
		private readonly Uri uri;
		private readonly object parameter;

		public NavigationTarget()
		{
		}

		public NavigationTarget(Uri uri)
			: this(uri, null)
		{
		}

		public NavigationTarget(Uri uri, object parameter)
		{
			this.uri = uri;
			this.parameter = parameter;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public Uri Uri
		{
			get { return uri; }
		}

		public object Parameter
		{
			get { return parameter; }
		}

		public object Page { get; set; }

		public NavigationMode NavigationMode { get; set; }

		protected void NotifyPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
