using System;
using System.ComponentModel;

namespace Fb2Library.Models
{
	/// <summary>
	/// A row of the book list (so the book commands take it as the book): the book's columns together with the current user's marks (read,
	/// to read, favourite, rating, label). Marks changed by the book commands reach the rows through
	/// BookUpdateEventArgs.ApplyChanges and are shown at once.
	/// </summary>
	public class BookViewModel : Fb2Library.Entities.BookInfo, INotifyPropertyChanged
	{
		private bool isNotExists;
		private bool readed;
		private bool favorite;
		private bool toRead;
		private double rating;
		private int? labelColor;

		/// <summary>
		/// A new empty list for a book list that has nothing loaded yet.
		/// </summary>
		public static BookBuffer<BookViewModel> Empty
		{
			get { return new BookBuffer<BookViewModel>(); }
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The depth of the row in a grouped list: 0 at top level, one more under each group.
		/// </summary>
		public int NestingLevel { get; set; }

		public virtual bool IsGroup
		{
			get { return false; }
		}

		public bool IsNotExists
		{
			get { return isNotExists; }
			set { if (isNotExists != value) { isNotExists = value; NotifyPropertyChanged("IsNotExists"); NotifyPropertyChanged("IsExists"); } }
		}

		public bool IsExists
		{
			get { return !isNotExists; }
		}

		public bool Readed
		{
			get { return readed; }
			set { if (readed != value) { readed = value; NotifyPropertyChanged("Readed"); } }
		}

		public bool Favorite
		{
			get { return favorite; }
			set { if (favorite != value) { favorite = value; NotifyPropertyChanged("Favorite"); } }
		}

		public bool ToRead
		{
			get { return toRead; }
			set { if (toRead != value) { toRead = value; NotifyPropertyChanged("ToRead"); } }
		}

		public double Rating
		{
			get { return rating; }
			set { if (rating != value) { rating = value; NotifyPropertyChanged("Rating"); } }
		}

		public int? LabelColor
		{
			get { return labelColor; }
			set { if (labelColor != value) { labelColor = value; NotifyPropertyChanged("LabelColor"); } }
		}

		[NotifyProperty]
		[Localizable(false)]
		protected void NotifyPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
