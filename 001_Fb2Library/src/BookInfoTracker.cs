/*
 * Wraps a book's publishing record as a publish-info node that tracks its own edits. The record is
 * either reloaded by BookId from the database or taken as given, and setters write straight into
 * it. The first real change lazily creates a nested change set, which listens to PropertyChanged
 * and collects changed property names until AcceptChanges. That change set later writes the row
 * back and sets this tracker as a FictionBook's publish info.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;

using BLToolkit;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using BLToolkit.Mapping;

using Fb2Library;
using Fb2Library.ObjectModel;
using Fb2Library.Providers;
using Fb2Library.Entities;

/// <summary>
/// Информация об издании книги.
/// </summary>
[SuppressMessage("Microsoft.Design", "CA1039:ListsAreStronglyTyped")]
internal sealed partial class BookInfoTracker : IPublishInfoNode, IChangeTracking, INotifyPropertyChanged
{
	private readonly Fb2Library.Entities.BookInfo _book;

	public BookInfoTracker([NotNull] Fb2Library.Entities.BookInfo book, [NotNull] IConnectionProvider connectionProvider)
	{
		if (book == null)
		{
			throw new ArgumentNullException("book");
		}
		if (connectionProvider == null)
		{
			throw new ArgumentNullException("connectionProvider");
		}

		using (var db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
		{
			// Only the six listed columns are projected into a new entity, and FirstOrDefault
			// leaves _book null when no row has that BookId.
			_book = (from b in db.GetTable<Fb2Library.Entities.BookInfo>()
					where b.BookId == book.BookId
					select new Fb2Library.Entities.BookInfo
					{
						BookId = b.BookId,
						BookName = b.BookName,
						Publisher = b.Publisher,
						City = b.City,
						Year = b.Year,
						Isbn = b.Isbn
					}).FirstOrDefault();
		}
	}

	public BookInfoTracker([NotNull] Fb2Library.Entities.BookInfo book)
	{
		if (book == null)
		{
			throw new ArgumentNullException("book");
		}

		_book = book;
	}

	#region IChangeTracking Members

	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// This is false until the first real property change, because the change set does not exist
	/// before then.
	/// </summary>
	public bool IsChanged
	{
		get { return _changeSet == null ? false : _changeSet.IsChanged; }
	}

	/// <summary>
	/// Clears the recorded names but keeps the change set, which stays subscribed and records later
	/// edits again.
	/// </summary>
	public void AcceptChanges()
	{
		if (_changeSet != null)
		{
			_changeSet.AcceptChanges();
		}
	}

	[Nullable]
	private BookChangeSet _changeSet;

	/// <summary>
	/// Описывает состояние изменений, внесённых в класс <see cref="BookInfoTracker"/>, с момента последнего принятия изменений.
	/// </summary>
	public global::BookChangeSet ChangeSet { get { return _changeSet; } }

	private sealed partial class BookChangeSet : global::BookChangeSet
	{
		[NotNull]
		private readonly Fb2Library.Entities.BookInfo _param;
		[NotNull]
		private readonly BookInfoTracker _owner;
		[NotNull]
		private readonly HashSet<string> _isChanged;

		/// <summary>
		/// Subscribing here means every later PropertyChanged from the owner adds its property name
		/// to _isChanged. _param is the owner's own entity, so it holds the current values.
		/// </summary>
		public BookChangeSet([NotNull] Fb2Library.Entities.BookInfo param, [NotNull] BookInfoTracker owner)
		{
			_param = param;
			_owner = owner;
			_isChanged = new HashSet<string>();

			owner.PropertyChanged += __Owner_PropertyChanged;
		}

		public override void AcceptChanges()
		{
			_isChanged.Clear();
			IsChanged = false;
		}

		private void __Owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			_isChanged.Add(e.PropertyName);
			IsChanged = true;
		}

		/// <summary>
		/// Writes the publishing columns of the book's row.
		/// </summary>
		public override void ApplyToDatabase(Fb2Library.Import.IDatabaseAccessProvider databaseAccessProvider, DbManager db)
		{
			// Copied into a local so the update's expression captures a plain int. All five
			// publishing columns are written, whichever ones were recorded as changed.
			int bookId = _param.BookId;
			db.GetTable<Fb2Library.Entities.BookInfo>().Where(b => b.BookId == bookId)
				.Set(b => b.BookName, _param.BookName)
				.Set(b => b.Publisher, _param.Publisher)
				.Set(b => b.City, _param.City)
				.Set(b => b.Year, _param.Year)
				.Set(b => b.Isbn, _param.Isbn)
				.Update();
		}

		/// <summary>
		/// Hands over the tracker itself, not a copy, so the book reads the live values.
		/// </summary>
		public override void ApplyToBook(IFictionBook fictionBook)
		{
			fictionBook.PublishInfo = _owner;
		}

		/// <summary>
		/// The book list shows none of the publishing fields.
		/// </summary>
		public override void ApplyToViewModel(Fb2Library.Models.BookViewModel bookViewModel)
		{
		}
	}

	private void __OnPropertyChanged(string propertyName)
	{
		var handler = PropertyChanged;
		if (handler != null)
		{
			handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	#endregion

	/// <summary>
	/// Заглавие книги в выпуске. Может отличаться от заглавия книги в метаданных. Обязательный параметр. 
	/// </summary>
	[Nullable]
	public string BookName
	{
		get { return _book.BookName; }
		set
		{
			if (_book.BookName != value)
			{
				// The change set must exist before the event is raised, because it subscribes in
				// its constructor; if it were created afterwards, it would miss this first change.
				if (_changeSet == null)
				{
					_changeSet = new BookChangeSet(_book, this);
				}

				_book.BookName = value;
				__OnPropertyChanged("BookName");
			}
		}
	}

	[Nullable]
	public string Publisher
	{
		get { return _book.Publisher; }
		set
		{
			if (_book.Publisher != value)
			{
				if (_changeSet == null)
				{
					_changeSet = new BookChangeSet(_book, this);
				}

				_book.Publisher = value;
				__OnPropertyChanged("Publisher");
			}
		}
	}

	[Nullable]
	public string City
	{
		get { return _book.City; }
		set
		{
			if (_book.City != value)
			{
				if (_changeSet == null)
				{
					_changeSet = new BookChangeSet(_book, this);
				}

				_book.City = value;
				__OnPropertyChanged("City");
			}
		}
	}

	[Nullable]
	public int? Year
	{
		get
		{
			if (_book.Year == null)
			{
				return null;
			}

			int year;
			// The entity keeps the year as text. For example, "2004" yields 2004, while text that
			// is not a whole number, such as "2004-05", reads as null.
			if (Int32.TryParse(_book.Year, out year))
			{
				return year;
			}
			return null;
		}
		set
		{
			// Compared as text, so setting 2004 when "2004" is stored raises no event and creates
			// no change set.
			string year = (value == null) ? null : value.ToString();
			if (_book.Year != year)
			{
				if (_changeSet == null)
				{
					_changeSet = new BookChangeSet(_book, this);
				}

				_book.Year = year;
				__OnPropertyChanged("Year");
			}
		}
	}

	[Nullable]
	public string ISBN
	{
		get { return _book.Isbn; }
		set
		{
			if (_book.Isbn != value)
			{
				if (_changeSet == null)
				{
					_changeSet = new BookChangeSet(_book, this);
				}

				_book.Isbn = value;
				__OnPropertyChanged("ISBN");
			}
		}
	}

	/// <summary>
	/// Returns a new empty array on each call: this tracker carries no sequences, and the
	/// fixed-size array rejects additions.
	/// </summary>
	[NotNull]
	public IList<ISequenceInfoNode> Sequences { get { return new ISequenceInfoNode[] { }; } }
}
