/*
 * Holds an author row with a book count and an alias flag, and raises change notifications for
 * bindings. The count it reports depends on its BooksByAuthors view: when that view hides
 * unavailable items, OnlineCount is subtracted. Each instance weakly listens to one view property,
 * registered in the constructor. When that property changes, it re-raises the notification that
 * Count's setter uses, so bindings read Count again.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using System.Windows;
using Fb2Library.Entities;

namespace Fb2Library.Models
{
	public class AuthorViewModel : Author, INotifyPropertyChanged, IWeakEventListener
	{
		private readonly BooksByAuthors view;
		private int count;
		private bool isAlias;
		private int onlineCount;

		public AuthorViewModel()
		{
		}

		/// <summary>
		/// A view model of the given author, as an author added to the library comes in.
		/// </summary>
		public AuthorViewModel(BooksByAuthors view, Author author)
			: this(view)
		{
			Id = author.Id;
			FirstName = author.FirstName;
			MiddleName = author.MiddleName;
			LastName = author.LastName;
			NickName = author.NickName;
			FullName = author.FullName;
		}

		/// <summary>
		/// PropertyChangedEventManager holds this listener weakly, so the view does not keep the
		/// view model alive. The parameterless constructor skips this and leaves view null.
		/// </summary>
		public AuthorViewModel(BooksByAuthors view)
		{
			this.view = view;
			PropertyChangedEventManager.AddListener(view, this, StringTable.ejy(2004198652));
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[Column(CanBeNull = false, Name = "BOOKCOUNT")]
		public int Count
		{
			get
			{
				if (this.view == null || !this.view.HideUnavailableItems)
				{
					return this.count;
				}
				// The result is clamped at zero: a count of 3 with OnlineCount 5 gives 0, and a
				// count of 10 with OnlineCount 3 gives 7.
				return Math.Max(0, this.count - this.onlineCount);
			}
			set
			{
				if (this.count != value)
				{
					this.count = value;
					this.NotifyPropertyChanged(StringTable.ejy(2004201153));
				}
			}
		}

		public int OnlineCount
		{
			get
			{
				return this.onlineCount;
			}
			set
			{
				if (this.onlineCount != value)
				{
					this.onlineCount = value;
					this.NotifyPropertyChanged(StringTable.ejy(2004201173));
					// Count's reported value depends on OnlineCount, so Count's notification is
					// raised here too.
					this.NotifyPropertyChanged(StringTable.ejy(2004201153));
				}
			}
		}

		/// <summary>
		/// The name the page shows (its grid's field, the merge window, the clipboard): the one its author query
		/// reads into FullName.
		/// </summary>
		public override string DisplayName
		{
			get { return FullName; }
		}

		[Column(CanBeNull = false, Name = "ISALIAS")]
		public bool IsAlias
		{
			get
			{
				return this.isAlias;
			}
			set
			{
				if (this.isAlias != value)
				{
					this.isAlias = value;
					this.NotifyPropertyChanged(StringTable.ejy(2004127513));
				}
			}
		}

		[NotifyProperty]
		[Localizable(false)]
		internal void NotifyPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType == typeof(PropertyChangedEventManager))
			{
				PropertyChangedEventArgs propertyChangedEventArgs = e as PropertyChangedEventArgs;
				if (propertyChangedEventArgs != null)
				{
					string text;
					if ((text = propertyChangedEventArgs.PropertyName) != null && text == StringTable.ejy(2004198652))
					{
						this.NotifyPropertyChanged(StringTable.ejy(2004201153));
					}
				}
			}
			// Returns true for every event, including events from other manager types.
			return true;
		}
	}
}
