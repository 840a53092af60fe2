using System.ComponentModel;

namespace Fb2Library.ObjectModel
{
	/// <summary>
	/// An entry of a recent list that can be pinned; a pinned entry is kept when the list reaches
	/// its bound.
	/// </summary>
	public class PinnableItem : INotifyPropertyChanged
	{
		private bool pinned;

		public event PropertyChangedEventHandler PropertyChanged;

		public bool Pinned
		{
			get { return pinned; }
			set
			{
				if (pinned == value)
					return;
				pinned = value;
				OnPropertyChanged("Pinned");
			}
		}

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
