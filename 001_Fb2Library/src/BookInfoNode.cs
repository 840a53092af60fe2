using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using Fb2Library;
using Fb2Library.Entities;
using Fb2Library.Import;
using Fb2Library.ObjectModel;
using Fb2Library.Providers;
using BLToolkit.Data;
using BLToolkit.Data.Linq;

/// <summary>
/// Описывает характеристики документа как объекта.
/// </summary>
internal sealed partial class BookInfoNode : IDocumentInfoNode, IChangeTracking, INotifyPropertyChanged
{
	private readonly BookInfo _element;
	private readonly IConnectionProvider _connection;
	private volatile IList<IAuthorInfoNode> _authors;
	private readonly List<IAuthorInfoNode> _publishers;

	/// <summary>
	/// Создаёт экземпляр <see cref="BookInfoNode"/> из заданного <see cref="BookInfo"/>.
	/// </summary>
	/// <param name="element">Экземпляр <see cref="BookInfo"/> документа.</param>
	/// <param name="factory"><see cref="IConnectionProvider"/> провайдер соединения с базой.</param>
	/// <exception cref="ArgumentNullException"><paramref name="element"/> - это <see langword="null"/>.</exception>
	public BookInfoNode(BookInfo element, IConnectionProvider factory)
	{
		if (element == null)
			throw new ArgumentNullException("element");

		if (factory == null)
			throw new ArgumentNullException("factory");

		this._connection = factory;
		// The record is re-read from the database by BookId, so only BookId of the passed element
		// is used; the copy carries no DocumentAuthors. If no row matches, FirstOrDefault leaves
		// _element null and every later property access fails.
		using (var db = new DbManager(factory.DataProvider, factory.ConnectionString))
		{
			_element = db.GetTable<BookInfo>()
				.Where(b => b.BookId == element.BookId)
				.Select(b => new BookInfo
					{
						BookId = b.BookId,
						ProgrammUsed = b.ProgrammUsed,
						DocumentDateValue = b.DocumentDateValue,
						DocumentDateText = b.DocumentDateText,
						SrcUrl = b.SrcUrl,
						SrcOcr = b.SrcOcr,
						Id = b.Id,
						Version = b.Version,
						History = b.History
					})
				.FirstOrDefault();
		}
		_publishers = new List<IAuthorInfoNode>();
	}
	private readonly object _locker = new object();

	/// <summary>
	/// Создаёт экземпляр <see cref="BookInfoNode"/> из заданного <see cref="BookInfo"/>.
	/// </summary>
	/// <param name="element">Экземпляр <see cref="BookInfo"/> документа.</param>
	/// <exception cref="ArgumentNullException"><paramref name="element"/> - это <see langword="null"/>.</exception>
	public BookInfoNode(BookInfo element)
	{
		if (element == null)
			throw new ArgumentNullException("element");

		this._element = element;
		this._publishers = new List<IAuthorInfoNode>();
	}

	/// <summary>
	/// Событие, генерируемое при изменении свойства.
	/// </summary>
	public event PropertyChangedEventHandler PropertyChanged;

	private void LoadAuthors()
	{
		if (_connection != null)
		{
			using (var db = new DbManager(_connection.DataProvider, _connection.ConnectionString))
			{
				var d = db.GetTable<DocumentAuthor>();
				var bd = db.GetTable<BookDocAuthor>();
				var authors = d.Join(
					bd
					, d1 => d1.AuthorId
					, bd1 => bd1.AuthorId
					, (d1, bd1) => new
					               	{
					               		d = d1,
					               		bd = bd1
					               	})
					.Where(a => a.bd.BookId == _element.BookId)
					.OrderBy(a => a.bd.SortKey)
					.Select(a => new Author
					             	{
					             		Id = a.d.AuthorId,
					             		FirstName = a.d.FirstName,
					             		MiddleName = a.d.MiddleName,
					             		LastName = a.d.LastName,
					             		NickName = a.d.NickName
					             	});
				// The list is built before the CollectionChanged handler is attached, so adding
				// the loaded authors is not recorded as a change.
				this._authors = new ObservableCollection<IAuthorInfoNode>();
				foreach (var author in authors)
				{
					_authors.Add(new AuthorInfoAdapter(author));
				}
				((INotifyCollectionChanged)_authors).CollectionChanged += AuthorsCollectionChanged;
			}
		}
		else
		{
			// Without a connection the authors come from the element itself; a null
			// DocumentAuthors yields an empty list rather than null, so Authors never returns
			// null.
			if (this._element.DocumentAuthors != null)
			{
				_authors = new ObservableCollection<IAuthorInfoNode>();
				foreach (var author in _element.DocumentAuthors)
				{
					_authors.Add(new AuthorInfoAdapter(author));
				}
			}
			else
			{
				_authors = new ObservableCollection<IAuthorInfoNode>();
			}
			((INotifyCollectionChanged)_authors).CollectionChanged += AuthorsCollectionChanged;
		}
	}

	/// <summary>
	/// Вызывает событие <see cref="PropertyChanged"/>.
	/// </summary>
	/// <param name="args">Имя свойства, сгенерировавшего событие.</param>
	private void OnPropertyChanged(string args)
	{
		PropertyChangedEventHandler handler = PropertyChanged;
		if (handler != null)
		{
			handler(this, new PropertyChangedEventArgs(args));
		}
	}

	/// <summary>
	/// Детектор изменений авторов документа.
	/// </summary>
	private DocumentChangeSet _changes;

	/// <summary>
	/// Возвращает <see langword="true"/>, если документ был изменён.
	/// </summary>
	public bool IsChanged
	{
		get
		{
			// Если авторов не было загружено, то документ не менялся.
			if (this._changes == null) return false;
			return _changes.IsChanged;
		}
	}

	/// <summary>
	/// Устанавливает отметку на изменения данных в текущем состоянии.
	/// </summary>
	public void AcceptChanges()
	{
		// Если авторов не было загружено, то документ не менялся.
		if (_changes != null)
			_changes.AcceptChanges();
	}

	public BookChangeSet ChangeSet
	{
		get { return _changes; }
	}

	#region Сведения о документе

	/// <summary>
	/// Обрабатывает событие <see cref="INotifyCollectionChanged.CollectionChanged"/> коллекции авторов.
	/// </summary>
	/// <param name="sender">Источник события.</param>
	/// <param name="args">Содержит данные о событии.</param>
	private void AuthorsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
	{
		// The change set is created on the first edit, not in the constructor, so a node that was
		// only read reports IsChanged false and ChangeSet null.
		if (_changes == null)
		{
			_changes = new DocumentChangeSet(_element, this);
		}
		// Only Add and Remove are recorded; Replace, Move and Reset pass without touching the
		// change set.
		switch (args.Action)
		{
			case NotifyCollectionChangedAction.Add:
				foreach (IAuthorInfoNode author in args.NewItems)
				{
					_changes.NotifyAdd(author);
				}
				break;
			case NotifyCollectionChangedAction.Remove:
				foreach (IAuthorInfoNode author in args.OldItems)
				{
					_changes.NotifyRemove(author);
				}
				break;
		}
	}

	/// <summary>
	/// Возвращает список авторов данного произведения.
	/// </summary>
	public IList<IAuthorInfoNode> Authors
	{
		get
		{
			if (_authors == null)
			{
				lock (_locker)
				{
					// Checked again under the lock so two threads that both saw null load the
					// authors only once. _authors is volatile so the second check sees the list
					// assigned by the other thread.
					if (_authors == null) LoadAuthors();
				}
			}
			return _authors;
		}
	}

	/// <summary>
	/// Программа – источник документа.
	/// </summary>
	public string ProgramUsed
	{
		get { return this._element.ProgrammUsed; }
		set
		{
			// Assigning the same value does nothing: no change set is created and no
			// PropertyChanged is raised.
			if (this._element.ProgrammUsed != value)
			{
				// The change set must exist before PropertyChanged is raised, since it subscribes
				// to that event in its constructor and would otherwise miss this edit.
				if (_changes == null)
				{
					_changes = new DocumentChangeSet(_element, this);
				}
				this._element.ProgrammUsed = value;
				OnPropertyChanged("ProgramUsed");
			}
		}
	}

	/// <summary>
	/// Дата документа.
	/// </summary>
	public DateTime? Date
	{
		get { return _element.DocumentDateValue; }
		// Assigning the same value does nothing; otherwise the change set is created and
		// PropertyChanged is raised, as in the other setters.
		set
		{
			if (_element.DocumentDateValue != value)
			{
				if (_changes == null)
				{
					_changes = new DocumentChangeSet(_element, this);
				}
				_element.DocumentDateValue = value;
				OnPropertyChanged("Date");
			}
		}
	}

	/// <summary>
	/// Дата документа в виде строки.
	/// </summary>
	public string DateString
	{
		get { return _element.DocumentDateText; }
		set
		{
			if (_element.DocumentDateText != value)
			{
				if (_changes == null)
				{
					_changes = new DocumentChangeSet(_element, this);
				}
				_element.DocumentDateText = value;
				OnPropertyChanged("DateString");
			}
		}
	}

	/// <summary>
	/// Возвращает различные варианты URL источника
	/// </summary>
	IList<string> IDocumentInfoNode.SourceUrl
	{
		// Always a single-element array, holding null when SrcUrl is null.
		get { return new string[] { _element.SrcUrl}; }
	}

	/// <summary>
	/// Ссылка на источник документа.
	/// </summary>
	public string SourceUrl
	{
		get { return this._element.SrcUrl; }
		set
		{
			if (this._element.SrcUrl != value)
			{
				if (_changes == null)
				{
					_changes = new DocumentChangeSet(_element, this);
				}
				this._element.SrcUrl = value;
				OnPropertyChanged("SourceUrl");
			}
		}
	}

	/// <summary>
	/// Ссылка на источник OCR документа.
	/// </summary>
	public string SourceOCR
	{
		get { return this._element.SrcOcr; }
		set
		{
			if (this._element.SrcOcr != value)
			{
				if (_changes == null)
				{
					_changes = new DocumentChangeSet(_element, this);
				}
				this._element.SrcOcr = value;
				OnPropertyChanged("SourceOCR");
			}
		}
	}

	/// <summary>
	/// Уникальный идентификатор документа.
	/// </summary>
	public string Id
	{
		get { return this._element.Id; }
		set
		{
			if (this._element.Id != value)
			{
				if (_changes == null)
				{
					_changes = new DocumentChangeSet(_element, this);
				}
				this._element.Id = value;
				OnPropertyChanged("Id");
			}
		}
	}

	/// <summary>
	/// Содержит версию документа.
	/// </summary>
	public float? Version
	{
		get
		{
			// Any parse failure, including a null or non-numeric stored string, reads as null.
			// Invariant culture means "1.5" parses to 1.5 whatever the UI culture.
			try
			{
				return float.Parse(_element.Version, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch
			{
				return null;
			}
		}
		set
		{
			// The float is stored back as text; null clears the stored version. The comparison is
			// on the text, so an equal string means no change is recorded.
			var aValue = value.HasValue ? VersionHelpers.ToInvariantString(value.Value) : null;
			if (this._element.Version != aValue)
			{
				if (_changes == null)
				{
					_changes = new DocumentChangeSet(_element, this);
				}
				this._element.Version = aValue;
				OnPropertyChanged("Version");
			}
		}
	}

	/// <summary>
	/// Содержит изменения документа.
	/// </summary>
	public string History
	{
		get { return this._element.History; }
		set
		{
			if (this._element.History != value)
			{
				if (_changes == null)
				{
					_changes = new DocumentChangeSet(_element, this);
				}
				this._element.History = value;
				OnPropertyChanged("History");
			}
		}
	}

	/// <summary>
	/// Содержит список издательств.
	/// </summary>
	public IList<IAuthorInfoNode> Publishers
	{
		// Publishers start empty and are never loaded from the database or the element.
		get { return this._publishers; }
	}

	#endregion Сведения о документе

	#region Вложенные типы

	/// <summary>
	/// Запись об изменениях, произошедших с информацией из раздела document-info fb2 документа.
	/// </summary>
	private sealed partial class DocumentChangeSet : BookChangeSet
	{
		private readonly BookInfo _element;
		private readonly BookInfoNode _monitor;
		/// <summary>
		/// Список добавленных в коллекцию элементов.
		/// </summary>
		private readonly List<IAuthorInfoNode> addedAuthors;
		/// <summary>
		/// Список элементов, удалённых из коллекции.
		/// </summary>
		private readonly List<IAuthorInfoNode> removedAuthors;
		private readonly HashSet<string> source;

		public DocumentChangeSet(BookInfo element, BookInfoNode monitor)
		{
			this._element = element;
			this._monitor = monitor;
			this.addedAuthors = new List<IAuthorInfoNode>();
			this.removedAuthors = new List<IAuthorInfoNode>();
			this.source = new HashSet<string>();
			// The change set subscribes to the node's PropertyChanged and so stays reachable for
			// as long as the node lives.
			monitor.PropertyChanged += monitor_PropertyChanged;
		}

		public override void AcceptChanges()
		{
			// Only the set of changed property names and the flag are reset; the added and removed
			// author lists are kept.
			this.source.Clear();
			this.IsChanged = false;
		}

		private void monitor_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			this.source.Add(e.PropertyName);
			this.IsChanged = true;
		}

		/// <summary>
		/// An author added back after its removal cancels the removal, and the other way round.
		/// </summary>
		public void NotifyAdd(IAuthorInfoNode author)
		{
			ToggleListMembership(this.addedAuthors, this.removedAuthors, author);
		}

		public void NotifyRemove(IAuthorInfoNode author)
		{
			ToggleListMembership(this.removedAuthors, this.addedAuthors, author);
		}

		/// <summary>
		/// Writes the document columns of the book's row; a removed document author loses its
		/// link to the book, an added one that has a row gets one.
		/// </summary>
		public override void ApplyToDatabase(IDatabaseAccessProvider databaseAccessProvider, DbManager db)
		{
			int bookId = this._element.BookId;
			db.GetTable<BookInfo>().Where(b => b.BookId == bookId)
				.Set(b => b.ProgrammUsed, this._element.ProgrammUsed)
				.Set(b => b.DocumentDateValue, this._element.DocumentDateValue)
				.Set(b => b.DocumentDateText, this._element.DocumentDateText)
				.Set(b => b.SrcUrl, this._element.SrcUrl)
				.Set(b => b.SrcOcr, this._element.SrcOcr)
				.Set(b => b.Id, this._element.Id)
				.Set(b => b.Version, this._element.Version)
				.Set(b => b.History, this._element.History)
				.Update();
			foreach (AuthorInfoDataAdapter author in this.removedAuthors.OfType<AuthorInfoDataAdapter>())
			{
				int authorId = author.AuthorId;
				db.GetTable<BookDocAuthor>().Where(l => l.BookId == bookId && l.AuthorId == authorId).Delete();
			}
			foreach (AuthorInfoDataAdapter author in this.addedAuthors.OfType<AuthorInfoDataAdapter>().Where(a => a.HasAuthorId))
			{
				int authorId = author.AuthorId;
				db.Into(db.GetTable<BookDocAuthor>()).Value(l => l.BookId, bookId).Value(l => l.AuthorId, authorId).Insert();
			}
		}

		public override void ApplyToBook(IFictionBook fictionBook)
		{
			fictionBook.DocumentInfo = this._monitor;
		}

		/// <summary>
		/// The book list shows none of the document's fields.
		/// </summary>
		public override void ApplyToViewModel(Fb2Library.Models.BookViewModel bookViewModel)
		{
		}
	}
	#endregion Вложенные типы
}
