/*
 * Wraps one BookInfo record as an editable title-info node: its scalar fields are exposed as
 * properties that raise PropertyChanged, and its authors, translators, genres and sequences are
 * exposed as lists loaded on first read. When a connection provider is given, the book row is
 * re-read by BookId and the author and translator lists are queried through BLToolkit; otherwise
 * they are copied from the record's own collections. The first edit of any kind creates a
 * BookChangeTracker, which then records added and removed items until AcceptChanges clears it.
 * While EnterBusy holds the BusyScope, sequence property events are not recorded.
 */
#pragma warning disable 0612
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Transactions;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using BLToolkit.Reflection;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.ObjectModel;
using Fb2Library.Providers;

internal sealed partial class BookInfoNode2 : IAnnotationInfoNode, ITitleInfoNode, System.ComponentModel.IChangeTracking, System.ComponentModel.INotifyPropertyChanged
{
	/// <summary>
	/// Record that every scalar property reads and writes; with a connection provider it is the
	/// freshly queried copy, not the instance passed in.
	/// </summary>
	readonly BookInfo bookInfo;
	/// <summary>
	/// Null after the one-argument constructor, which makes AddAuthors and AddTranslators build
	/// their lists from bookInfo's own collections instead of querying.
	/// </summary>
	readonly IConnectionProvider _connectionProvider;
	/// <summary>
	/// Volatile because the list getters use double-checked locking on _lock: an unlocked null
	/// test, then a second test inside the lock, so each list is built at most once.
	/// </summary>
	volatile System.Collections.Generic.IList<IGenreInfoNode> _genres;
	volatile System.Collections.Generic.IList<IAuthorInfoNode> _authors;
	volatile System.Collections.Generic.IList<IAuthorInfoNode> _translators;
	volatile System.Collections.Generic.IList<ISequenceInfoNode> _sequences;
	/// <summary>
	/// Created lazily by the first edit of any kind; while null, IsChanged is false, ChangeSet is
	/// null and CreateUpdateArgs returns null.
	/// </summary>
	BookChangeTracker _changeSet;

	public BookInfoNode2(BookInfo book)
	{
		if (book == null)
			throw new ArgumentNullException("book");
		bookInfo = book;
	}

	public BookInfoNode2(BookInfo book, IConnectionProvider connectionProvider)
	{
		if (book == null)
			throw new ArgumentNullException("book");
		if (connectionProvider == null)
			throw new ArgumentNullException("connectionProvider");
		_connectionProvider = connectionProvider;
		// The DbManager is opened for this one query and disposed right after, so later lazy loads
		// open their own connections.
		using (var db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
		{
			var table = db.GetTable<BookInfo>();
			// Only the listed columns are copied into the new BookInfo, so collections such as
			// BookAuthors stay unset; the lists are then queried separately because
			// _connectionProvider is set.
			bookInfo = (from b in table where b.BookId == book.BookId
					select new BookInfo
		       		{
						BookId = b.BookId,
						Keywords = b.Keywords,
						BookTitle = b.BookTitle,
						DateValue = b.DateValue,
						DateText = b.DateText,
						Annotation = b.Annotation,
						Lang = b.Lang,
						SrcLang = b.SrcLang,
						Sequence = b.Sequence,
						SequenceNumber = b.SequenceNumber,
						SequenceId = b.SequenceId
		       		}).FirstOrDefault();
		}
	}

	readonly object _lock = new object();

	public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

	readonly BusyScope _monitor = new BusyScope();

	/// <summary>
	/// Enter is called before the scope is handed back; while _monitor.IsBusy is true,
	/// seqInfo_PropertyChanging and seq_PropertyChanged return without recording anything.
	/// </summary>
	internal System.IDisposable EnterBusy()
	{
		_monitor.Enter();
		return _monitor;
	}
	
	/// <summary>
	/// Forwards each added or removed author to the tracker; Replace, Move and Reset actions fall
	/// through the switch and are not recorded.
	/// </summary>
	private void OnAuthorsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
	{
		if (_changeSet == null)
			_changeSet = new BookChangeTracker(bookInfo, this);
		switch (e.Action)
		{
			case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
				foreach (IAuthorInfoNode author in e.NewItems)
					_changeSet.OnAdd(author);
				break;
			case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
				foreach (IAuthorInfoNode author in e.OldItems)
					_changeSet.OnRemove(author);
				break;
		}
	}

	/// <summary>
	/// Same pattern as OnAuthorsChanged, but routed to the tracker's translator methods so
	/// translators stay separate from authors.
	/// </summary>
	private void OnTranslatorsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
	{
		if (_changeSet == null)
			_changeSet = new BookChangeTracker(bookInfo, this);
		switch (e.Action)
		{
			case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
				foreach (IAuthorInfoNode translator in e.NewItems)
					_changeSet.OnAddTranslator(translator);
				break;
			case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
				foreach (IAuthorInfoNode translator in e.OldItems)
					_changeSet.OnRemoveTranslator(translator);
				break;
		}
	}

	/// <summary>
	/// Same pattern for genres; only Add and Remove are recorded.
	/// </summary>
	private void OnGenresChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
	{
		if (_changeSet == null)
			_changeSet = new BookChangeTracker(bookInfo, this);
		switch (e.Action)
		{
			case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
				foreach (IGenreInfoNode genre in e.NewItems)
					_changeSet.OnAdd(genre);
				break;
			case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
				foreach (IGenreInfoNode genre in e.OldItems)
					_changeSet.OnRemove(genre);
				break;
		}
	}

	/// <summary>
	/// Besides recording adds and removes, hooks each SequenceInfoAdapter's PropertyChanging and
	/// PropertyChanged so later edits inside a sequence reach the tracker.
	/// </summary>
	private void OnSequencesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
	{
		if (_changeSet == null)
			_changeSet = new BookChangeTracker(bookInfo, this);
		switch (e.Action)
		{
			case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
				foreach (var seqInfo in e.NewItems.OfType<SequenceInfoAdapter>())
				{
					seqInfo.PropertyChanging += seqInfo_PropertyChanging;
					seqInfo.PropertyChanged += seq_PropertyChanged;
				}
				// _sequences.Count is read when the event is raised; if the list then holds
				// exactly one item, the first new item is skipped. Example: adding one sequence to
				// an empty list gives Count 1, Skip(1) yields nothing, so no add is recorded;
				// adding a second gives Count 2 and it is recorded.
				var items = (_sequences.Count == 1 ? e.NewItems.OfType<ISequenceInfoNode>().Skip(1) : e.NewItems.OfType<ISequenceInfoNode>());
				foreach (var sequence in items)
					_changeSet.OnAdd(sequence);
				break;
			case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
				// Unhooks removed adapters so they no longer feed this node's tracker.
				foreach (var seqInfo in e.OldItems.OfType<SequenceInfoAdapter>())
				{
					seqInfo.PropertyChanging -= seqInfo_PropertyChanging;
					seqInfo.PropertyChanged -= seq_PropertyChanged;
				}
				foreach (ISequenceInfoNode sequence in e.OldItems)
					_changeSet.OnRemove(sequence);
				break;
		}
	}

	/// <summary>
	/// Runs before SequenceId changes, so the old id can still be read and recorded as a removal
	/// through a fresh adapter carrying only that id; only SequenceNode senders with a non-null id
	/// are handled.
	/// </summary>
	private void seqInfo_PropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
	{
		if (_monitor.IsBusy)
			return;
		var seq = sender as SequenceNode;
		if (seq != null)
		{
			if (e.PropertyName == "SequenceId")
			{
				if (seq.SequenceId.HasValue)
				{
					if (_changeSet == null)
						_changeSet = new BookChangeTracker(bookInfo, this);
					_changeSet.OnRemove(new SequenceInfoAdapter(new SequenceInfo{SequenceId = seq.SequenceId}));
				}
			}
		}
	}

	/// <summary>
	/// Pairs with seqInfo_PropertyChanging: a SequenceId change becomes removal of the old id plus
	/// addition of the node with its new id. Title changes are ignored; any other property raises
	/// "Sequences" on this node.
	/// </summary>
	private void seq_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (_monitor.IsBusy)
			return;
		var seq = sender as ISequenceInfoNode;
		if (seq != null)
		{
			if (_changeSet == null)
				_changeSet = new BookChangeTracker(bookInfo, this);
			string propertyName = e.PropertyName;
			if (propertyName == "SequenceId")
			{
				_changeSet.OnAdd(seq);
			}
			else if (propertyName != "Title")
			{
				OnChanged("Sequences");
			}
		}
	}

	private void OnChanged(string propertyName)
	{
		// The handler is copied to a local so an unsubscribe between the null test and the call
		// cannot leave a null delegate to invoke.
		var handler = PropertyChanged;
		if (handler != null)
			handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
	}

	/// <summary>
	/// Built once on first read under _lock; later reads return the same list without locking.
	/// </summary>
	public System.Collections.Generic.IList<IGenreInfoNode> Genres
	{
		get
		{
			if (_genres == null)
			{
				lock (_lock)
				{
					if (_genres == null)
					{
						AddGenres();
					}
				}
			}
			return _genres;
		}
	}

	public System.Collections.Generic.IList<IAuthorInfoNode> Authors
	{
		get
		{
			if (_authors == null)
			{
				lock (_lock)
				{
					if (_authors == null)
					{
						AddAuthors();
					}
				}
			}
			return _authors;
		}
	}
	
	/// <summary>
	/// With a provider, joins BookAuthor to Author, keeps rows for this BookId and orders them by
	/// SortKey, so list order follows the stored sort key.
	/// </summary>
	void AddAuthors()
	{
		if (_connectionProvider != null)
		{
			using (var db = new DbManager(_connectionProvider.DataProvider, _connectionProvider.ConnectionString))
			{
				var bookauthors = db.GetTable<BookAuthor>();
				var authors = db.GetTable<Author>();
				var res = from ba in bookauthors
								join a in authors on ba.AuthorId equals a.Id
								select new
								{
									ba, a
								};
				var items = (from c in res where c.ba.BookId == bookInfo.BookId
								orderby c.ba.SortKey
								select new Author
								{
									Id = c.a.Id,
									FirstName = c.a.FirstName,
									MiddleName = c.a.MiddleName,
									LastName = c.a.LastName,
									NickName = c.a.NickName,
									EMail = c.a.EMail,
									Homepage = c.a.Homepage
								});
				// The collection is filled before OnAuthorsChanged is attached below, so the
				// initial adds are not recorded as changes.
				_authors = new System.Collections.ObjectModel.ObservableCollection<IAuthorInfoNode>();
				foreach (var item in items)
					_authors.Add(new AuthorInfoAdapter(item));
			}
		}
		else
		{
			// A null BookAuthors yields an empty list rather than a null Authors property.
			if (bookInfo.BookAuthors != null)
			{
				_authors = new System.Collections.ObjectModel.ObservableCollection<IAuthorInfoNode>();
				foreach (Author item in bookInfo.BookAuthors)
					_authors.Add(new AuthorInfoAdapter(item));
			}
			else
			{
				_authors = new System.Collections.ObjectModel.ObservableCollection<IAuthorInfoNode>();
			}
		}
		((System.Collections.Specialized.INotifyCollectionChanged)_authors).CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnAuthorsChanged);
	}
	
	/// <summary>
	/// Mirrors AddAuthors, joining Translator to BookTranslator on AuthorId; each translator's Id
	/// is taken from its AuthorId column.
	/// </summary>
	void AddTranslators()
	{
		if (_connectionProvider != null)
		{
			using (var db = new DbManager(_connectionProvider.DataProvider, _connectionProvider.ConnectionString))
			{
				var translators = db.GetTable<Translator>();
				var booktranslators = db.GetTable<BookTranslator>();
				var res = from t in translators
								join bt in booktranslators on t.AuthorId equals bt.AuthorId
								select new
								{
									t, bt
								};
				var items = (from c in res where c.bt.BookId == bookInfo.BookId
								orderby c.bt.SortKey
								select new Author
								{
									Id = c.t.AuthorId,
									FirstName = c.t.FirstName,
									MiddleName = c.t.MiddleName,
									LastName = c.t.LastName,
									NickName = c.t.NickName,
									EMail = c.t.EMail,
									Homepage = c.t.Homepage
								});
				_translators = new System.Collections.ObjectModel.ObservableCollection<IAuthorInfoNode>();
				foreach (var item in items)
					_translators.Add(new AuthorInfoAdapter(item));
			}
		}
		else
		{
			if (bookInfo.BookTranslators != null)
			{
				_translators = new System.Collections.ObjectModel.ObservableCollection<IAuthorInfoNode>();
				foreach (Author item in bookInfo.BookTranslators)
					_translators.Add(new AuthorInfoAdapter(item));
			}
			else
			{
				_translators = new System.Collections.ObjectModel.ObservableCollection<IAuthorInfoNode>();
			}
		}
		((System.Collections.Specialized.INotifyCollectionChanged)_translators).CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnTranslatorsChanged);
	}

	private bool IsOldDatabaseVersion(DbManager db)
	{
		var info = db.GetTable<DatabaseInfo>();
		var res = from t in info select t;
		var tv = res.First();
		try
		{
			// A null string or one with fewer than two parts raises ArgumentException, a
			// non-numeric part raises FormatException; both count as an old database.
			return new Version(tv.Version) < new Version(1, 6, 3, 0);
		}
		catch (ArgumentException)
		{
			return true;
		}
		catch (FormatException)
		{
			return true;
		}
	}

	/// <summary>
	/// Does nothing if no edit has been made yet; otherwise the tracker stays allocated and is only
	/// reset.
	/// </summary>
	public void AcceptChanges()
	{
		if (_changeSet != null)
			_changeSet.AcceptChanges();
	}

	public bool IsChanged	
	{
		get
		{
			if (_changeSet == null)
				return false;
			return _changeSet.IsChanged;
		}
	}

	/// <summary>
	/// Exposes the tracker as its BookChangeSet base type; null until the first edit.
	/// </summary>
	public BookChangeSet ChangeSet
	{
		get
		{
			return _changeSet;
		}
	}

	public BookUpdatedEventArgs CreateUpdateArgs()
	{
		if (_changeSet != null)
			return _changeSet.GetBookUpdatedEventArgs();
		return null;
	}

	/// <summary>
	/// Setters share one pattern: an equal value is ignored, and the tracker is created before the
	/// field changes so that its constructor's PropertyChanged subscription receives the OnChanged
	/// raised next.
	/// </summary>
	public string BookTitle
	{
		get
		{
			return bookInfo.BookTitle;
		}
		set
		{
			if (bookInfo.BookTitle != value)
			{
				if (_changeSet == null)
					_changeSet = new BookChangeTracker(bookInfo, this);
				bookInfo.BookTitle = value;
				OnChanged("BookTitle");
			}
		}
	}

	/// <summary>
	/// Returns this node as the annotation only when the text is non-empty; the setter writes
	/// bookInfo directly with no tracker and no notification, unlike AnnotationText.
	/// </summary>
	public IAnnotationInfoNode Annotation
	{
		get
		{
			return string.IsNullOrEmpty(bookInfo.Annotation) ? null : this;
		}
		set
		{
			bookInfo.Annotation = value == null ? null : value.Annotation;
		}
	}

	public string Keywords
	{
		get
		{
			return bookInfo.Keywords;
		}
		set
		{
			if (bookInfo.Keywords != value)
			{
				if (_changeSet == null)
					_changeSet = new BookChangeTracker(bookInfo, this);
				bookInfo.Keywords = value;
				OnChanged("Keywords");
			}
		}
	}

	public DateTime? Date
	{
		get
		{
			return bookInfo.DateValue;
		}
		set
		{
			if (bookInfo.DateValue != value)
			{
				if (_changeSet == null)
					_changeSet = new BookChangeTracker(bookInfo, this);
				bookInfo.DateValue = value;
				OnChanged("Date");
			}
		}
	}

	public string DateString
	{
		get
		{
			return bookInfo.DateText;
		}
		set
		{
			if (bookInfo.DateText != value)
			{
				if (_changeSet == null)
					_changeSet = new BookChangeTracker(bookInfo, this);
				bookInfo.DateText = value;
				OnChanged("DateString");
			}
		}
	}

	public string Lang
	{
		get
		{
			return bookInfo.Lang;
		}
		set
		{
			if (bookInfo.Lang != value)
			{
				if (_changeSet == null)
					_changeSet = new BookChangeTracker(bookInfo, this);
				bookInfo.Lang = value;
				OnChanged("Lang");
			}
		}
	}

	public string SourceLang
	{
		get
		{
			return bookInfo.SrcLang;
		}
		set
		{
			if (bookInfo.SrcLang != value)
			{
				if (_changeSet == null)
					_changeSet = new BookChangeTracker(bookInfo, this);
				bookInfo.SrcLang = value;
				OnChanged("SourceLang");
			}
		}
	}

	public System.Collections.Generic.IList<IAuthorInfoNode> Translators
	{
		get
		{
			if (_translators == null)
			{
				lock (_lock)
				{
					if (_translators == null)
					{
						AddTranslators();
					}
				}
			}
			return _translators;
		}
	}

	public System.Collections.Generic.IList<ISequenceInfoNode> Sequences
	{
		get
		{
			if (_sequences == null)
			{
				lock (_lock)
				{
					if (_sequences == null)
					{
						AddSequences();
					}
				}
			}
			return _sequences;
		}
	}

	/// <summary>
	/// These three fields are the book's own sequence columns, separate from the Sequences list and
	/// its tracking.
	/// </summary>
	public int? SequenceId
	{
		get
		{
			return bookInfo.SequenceId;
		}
		set
		{
			if (bookInfo.SequenceId != value)
			{
				if (_changeSet == null)
					_changeSet = new BookChangeTracker(bookInfo, this);
				bookInfo.SequenceId = value;
				OnChanged("SequenceId");
			}
		}
	}

	public string Sequence
	{
		get
		{
			return bookInfo.Sequence;
		}
		set
		{
			if (bookInfo.Sequence != value)
			{
				if (_changeSet == null)
					_changeSet = new BookChangeTracker(bookInfo, this);
				bookInfo.Sequence = value;
				OnChanged("Sequence");
			}
		}
	}

	public string SequenceNumber
	{
		get
		{
			return bookInfo.SequenceNumber;
		}
		set
		{
			if (bookInfo.SequenceNumber != value)
			{
				if (_changeSet == null)
					_changeSet = new BookChangeTracker(bookInfo, this);
				bookInfo.SequenceNumber = value;
				OnChanged("SequenceNumber");
			}
		}
	}

	/// <summary>
	/// This node has no annotation id: the getter always returns null and the setter discards its
	/// value.
	/// </summary>
	string IAnnotationInfoNode.Id
	{
		get
		{
			return null;
		}
		set
		{
		}
	}

	/// <summary>
	/// Explicit interface access also bypasses change tracking and notification.
	/// </summary>
	string IAnnotationInfoNode.Annotation
	{
		get
		{
			return bookInfo.Annotation;
		}
		set
		{
			bookInfo.Annotation = value;
		}
	}

	/// <summary>
	/// Tracked counterpart of the annotation text; it raises "AnnotationText", not "Annotation".
	/// </summary>
	public string AnnotationText
	{
		get
		{
			return bookInfo.Annotation;
		}
		set
		{
			if (bookInfo.Annotation != value)
			{
				if (_changeSet == null)
					_changeSet = new BookChangeTracker(bookInfo, this);
				bookInfo.Annotation = value;
				OnChanged("AnnotationText");
			}
		}
	}

	private sealed partial class AuthorEnlistment : IEnlistmentNotification
	{
		/// <summary>
		/// Set through the MEF Import property below; Prepare always votes prepared, and Rollback
		/// and InDoubt only acknowledge.
		/// </summary>
		IEventAggregator eventAggregator;
		readonly Author author;

		public AuthorEnlistment(Author author)
		{
			this.author = author;
		}

		[System.ComponentModel.Composition.Import]
		public IEventAggregator EventAggregator
		{
			set
			{
				eventAggregator = value;
			}
		}

		public void Prepare(PreparingEnlistment preparingEnlistment)
		{
			preparingEnlistment.Prepared();
		}

		public void Rollback(Enlistment enlistment)
		{
			enlistment.Done();
		}

		public void InDoubt(Enlistment enlistment)
		{
			enlistment.Done();
		}
	}

	/// <summary>
	/// Transaction participant that, on commit, announces a newly stored sequence and writes its
	/// database id back to the node.
	/// </summary>
	private sealed class SequenceEnlistment : IEnlistmentNotification
	{
		IEventAggregator eventAggregator;
		readonly SequenceNode sequence;
		readonly int sequenceId;

		public SequenceEnlistment(SequenceNode sequence, int sequenceId)
		{
			this.sequence = sequence;
			this.sequenceId = sequenceId;
		}

		/// <summary>
		/// Injected by MEF composition; Commit uses it, so the enlistment must be composed before
		/// the transaction commits.
		/// </summary>
		[System.ComponentModel.Composition.Import]
		public IEventAggregator EventAggregator
		{
			set
			{
				eventAggregator = value;
			}
		}

		public void Prepare(PreparingEnlistment preparingEnlistment)
		{
			preparingEnlistment.Prepared();
		}

		public void Commit(Enlistment enlistment)
		{
			try
			{
				// The event is published before the node gets its id, so subscribers see the id in
				// the event args first.
				var info = new SequenceInfo();
				info.SequenceId = sequenceId;
				info.SequenceName = sequence.Name;
				eventAggregator.GetEvent<SequenceAddedEvent>().Publish(new SequenceAddedEventArgs(info));
				sequence.SequenceId = sequenceId;
			}
			finally
			{
				// Done runs in finally so the transaction is acknowledged even if publishing or
				// the assignment throws.
				enlistment.Done();
			}
		}

		public void Rollback(Enlistment enlistment)
		{
			enlistment.Done();
		}

		public void InDoubt(Enlistment enlistment)
		{
			enlistment.Done();
		}
	}

	private sealed partial class BookChangeTracker : BookChangeSet
	{
		/// <summary>
		/// Records per-book deltas between AcceptChanges calls; source is the shared BookInfo and
		/// target is the node whose events it listens to.
		/// </summary>
		readonly BookInfo source;
		readonly BookInfoNode2 target;
		readonly System.Collections.Generic.List<IAuthorInfoNode> addedAuthors;
		readonly System.Collections.Generic.List<IAuthorInfoNode> removedAuthors;
		readonly System.Collections.Generic.List<IGenreInfoNode> addedGenres;
		readonly System.Collections.Generic.List<IGenreInfoNode> removedGenres;
		readonly System.Collections.Generic.List<IAuthorInfoNode> addedTranslators;
		readonly System.Collections.Generic.List<IAuthorInfoNode> removedTranslators;
		/// <summary>
		/// Sets, so a sequence id or genre code is held at most once however often it is added.
		/// </summary>
		readonly System.Collections.Generic.HashSet<int> addedSequenceIds;
		readonly System.Collections.Generic.HashSet<int> removedSequenceIds;
		readonly System.Collections.Generic.HashSet<string> removedGenreCodes;

		public BookChangeTracker(BookInfo source, BookInfoNode2 target)
		{
			this.source = source;
			this.target = target;
			addedAuthors = new System.Collections.Generic.List<IAuthorInfoNode>();
			removedAuthors = new System.Collections.Generic.List<IAuthorInfoNode>();
			addedGenres = new System.Collections.Generic.List<IGenreInfoNode>();
			removedGenres = new System.Collections.Generic.List<IGenreInfoNode>();
			addedTranslators = new System.Collections.Generic.List<IAuthorInfoNode>();
			removedTranslators = new System.Collections.Generic.List<IAuthorInfoNode>();
			addedSequenceIds = new System.Collections.Generic.HashSet<int>();
			removedSequenceIds = new System.Collections.Generic.HashSet<int>();
			removedGenreCodes = new System.Collections.Generic.HashSet<string>();
			// Subscribing here is what makes scalar setters visible to the tracker, because each
			// of them raises OnChanged after creating it.
			target.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnTitleInfoPropertyChanged);
		}

		/// <summary>
		/// Clears every delta list, then accepts the nested change sets of sequence adapters;
		/// reading target.Sequences can trigger its lazy load.
		/// </summary>
		public override void AcceptChanges()
		{
			removedGenreCodes.Clear();
			addedAuthors.Clear();
			removedAuthors.Clear();
			addedGenres.Clear();
			removedGenres.Clear();
			addedTranslators.Clear();
			removedTranslators.Clear();
			addedSequenceIds.Clear();
			removedSequenceIds.Clear();
			foreach (var seq in target.Sequences.OfType<SequenceInfoAdapter>())
			{
				BookChangeSet changeSet = seq.ChangeSet;
				if (changeSet == null)
					continue;
				if (changeSet.IsChanged)
					changeSet.AcceptChanges();
			}
			// Reset last, after all nested change sets have been accepted.
			IsChanged = false;
		}
	}
}
