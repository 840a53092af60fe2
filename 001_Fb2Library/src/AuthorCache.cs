/*
 * Resolves author and sequence nodes from parsed book metadata to database records by keeping
 * in-memory lookup tables that are filled from the database on first use. Author rows and their
 * synonyms are read once into several dictionaries that treat names as equal under different
 * rules. FindAuthor walks those dictionaries from synonym matches down to nickname matches and
 * returns the first author not reported as removed. Sequences are read into a separate table under
 * their own lock and matched by name with diacritics removed, ignoring case. Authors and sequences
 * added later are appended to the tables already loaded, while removal events only mark ids so
 * that lookups skip them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.ObjectModel;
using Fb2Library.Providers;
using BLToolkit.Data;
using System.Collections.Concurrent;
using Fb2Library.Entities;

	/// <summary>
	/// Each import of this part gets its own instance, so the loaded tables below belong to one
	/// instance rather than being shared across importers.
	/// </summary>
	[Export(typeof(AuthorCache))]
	[PartCreationPolicy(CreationPolicy.NonShared)] 
	class AuthorCache : DataAccessBase
	{
	    /// <summary>
	    /// Every loaded author by database id; LoadAuthors uses it to link synonyms to their
	    /// author, and OnAuthorAdded tests this field to decide whether the tables still need
	    /// loading.
	    /// </summary>
	    private volatile AuthorById _authorsById;
	    /// <summary>
	    /// The author tables are filled together by LoadAuthors and differ only in their comparer;
	    /// they stay null until first access, and being volatile lets the double-checked properties
	    /// below see them once assigned.
	    /// </summary>
	    private volatile ConcurrentDictionary<AuthorKey, Author> _fullAuthorCatalog;
        private volatile ConcurrentDictionary<AuthorKey, Author> _fullNameAuthorCatalog;
        private volatile ConcurrentDictionary<AuthorKey, Author> _partialAuthorCatalog;
        private volatile ConcurrentDictionary<AuthorKey, Author> _nickNameCatalog;
        /// <summary>
        /// The synonym tables map alternative spellings to the author object taken from
        /// _authorsById, not to a record holding the synonym's own names.
        /// </summary>
        private volatile ConcurrentDictionary<AuthorKey, Author> _fullNameSynonymCatalog;
        private volatile ConcurrentDictionary<AuthorKey, Author> _partialSynonymCatalog;
        /// <summary>
        /// Sequence table keyed by name with diacritics removed, compared ignoring case; it is
        /// loaded independently of the author tables.
        /// </summary>
        private volatile ConcurrentDictionary<String, Fb2Library.Entities.SequenceInfo> _sequencesCatalog;
        /// <summary>
        /// _syncRootA guards loading and updating the author tables, and _syncRootS guards loading
        /// the sequence table, so the two loads do not block each other.
        /// </summary>
        private readonly object _syncRootA = new object();
        private readonly object _syncRootS = new object();

        /// <summary>
        /// Maps an author node's own Id to the author it resolved to, so repeat lookups for the
        /// same node id skip the name comparison.
        /// </summary>
        private readonly ConcurrentDictionary<String, Author> _authorXmlDbCache = new ConcurrentDictionary<string, Author>();
        /// <summary>
        /// Ids of authors reported removed; entries are only ever added, and FindAuthor skips any
        /// author listed here even though the tables still hold it.
        /// </summary>
        private readonly ConcurrentDictionary<Int32, Boolean> _dbDeletedAuthors = new ConcurrentDictionary<Int32, Boolean>();
        /// <summary>
        /// The lookup order used by FindAuthor, built on first use; it holds references to the
        /// dictionaries themselves, so later additions to them are seen through it.
        /// </summary>
        private readonly Lazy<IDictionary<AuthorKey, Author>[]> _catalogs;

        public AuthorCache()
        {
            // Deferring CreateCatalogs means no database read happens at construction; the
            // imported ConnectionProvider is needed only when the first lookup runs.
            _catalogs = new Lazy<IDictionary<AuthorKey, Author>[]>(CreateCatalogs);
        }

        /// <summary>
        /// Returns null and empty strings unchanged; otherwise uppercases with the invariant
        /// culture so keys compare the same regardless of the current culture.
        /// </summary>
        private static String ToUpperSafe(String value) { if (String.IsNullOrEmpty(value))return value; return value.ToUpperInvariant(); }

        /// <summary>
        /// Indexes authors by Id; adding a second author whose Id is already present throws, as
        /// KeyedCollection does for duplicate keys.
        /// </summary>
        private sealed class AuthorById : KeyedCollection<Int32, Author>
        {
            protected override Int32 GetKeyForItem(Author author) { return author.Id; }
        }

        /// <summary>
        /// Normalized name tuple used as the key for every author table: each part is uppercased
        /// and a missing part becomes an empty string, so "Petrov" and null are stored as "PETROV"
        /// and "".
        /// </summary>
        private struct AuthorKey
        {
            private readonly String _firstName;
            private readonly String _middleName;
            private readonly String _lastName;
            private readonly String _nickName;

            public AuthorKey(Author author)
            {
                if (author == null)
                    throw new ArgumentNullException("author");

                _firstName = ToUpperSafe((author.FirstName ?? String.Empty).ToUpperInvariant());
                _middleName = ToUpperSafe((author.MiddleName ?? String.Empty).ToUpperInvariant());
                _lastName = ToUpperSafe((author.LastName ?? String.Empty).ToUpperInvariant());
                _nickName = ToUpperSafe((author.NickName ?? String.Empty).ToUpperInvariant());
            }

            /// <summary>
            /// Same normalization as the Author overload, so keys built from nodes and from
            /// database rows compare equal.
            /// </summary>
            public AuthorKey(IAuthorInfoNode author)
            {
                if (author == null)
                    throw new ArgumentNullException("author");

                _firstName = ToUpperSafe((author.FirstName ?? String.Empty).ToUpperInvariant());
                _middleName = ToUpperSafe((author.MiddleName ?? String.Empty).ToUpperInvariant());
                _lastName = ToUpperSafe((author.LastName ?? String.Empty).ToUpperInvariant());
                _nickName = ToUpperSafe((author.NickName ?? String.Empty).ToUpperInvariant());
            }

            public String FirstName { get { return _firstName; } }
            public String MiddleName { get { return _middleName; } }
            public String LastName { get { return _lastName; } }
            public String NickName { get { return _nickName; } }
        }

        /// <summary>
        /// Exact match on all four parts; the hash mixes the parts by repeated multiply-by-397 and
        /// XOR, so keys equal under Equals always hash the same.
        /// </summary>
        private sealed class AllNamesComparer : IEqualityComparer<AuthorKey>
        {
	        public Boolean Equals(AuthorKey x, AuthorKey y)
            {
                return Object.Equals(x.FirstName, y.FirstName) &&
                    Object.Equals(x.MiddleName, y.MiddleName) &&
                    Object.Equals(x.LastName, y.LastName) &&
                    Object.Equals(x.NickName, y.NickName);
            }

            public Int32 GetHashCode(AuthorKey key)
            {
                Int32 hash;
                    hash = ((key.FirstName != null ? key.FirstName.GetHashCode() : 0) * 397) ^
                           (key.MiddleName != null ? key.MiddleName.GetHashCode() : 0);
                    hash = (hash * 397) ^
                           (key.LastName != null ? key.LastName.GetHashCode() : 0);
                    hash = (hash * 397) ^
                           (key.NickName != null ? key.NickName.GetHashCode() : 0);
                return hash;
            }
        }

        /// <summary>
        /// Two keys are equal only when both have empty first, middle and last names and the same
        /// nickname, so an author with a nickname and any other name never matches here. Hashing
        /// only the nickname keeps equal keys in the same bucket.
        /// </summary>
        private sealed class NickNameComparer : IEqualityComparer<AuthorKey>
        {
	        public Boolean Equals(AuthorKey x, AuthorKey y)
            {
                return String.IsNullOrEmpty(x.FirstName) && 
                    String.IsNullOrEmpty(x.MiddleName) && 
                    String.IsNullOrEmpty(x.LastName) && 
                    String.IsNullOrEmpty(y.FirstName) && 
                    String.IsNullOrEmpty(y.MiddleName) && 
                    String.IsNullOrEmpty(y.LastName) &&
                    Object.Equals(x.NickName, y.NickName);
            }

            public Int32 GetHashCode(AuthorKey key)
            {
                if (key.NickName == null)
                    return 0;
                return key.NickName.GetHashCode();
            }
        }

        /// <summary>
        /// Like AllNamesComparer but ignores the nickname, so first "IVAN", last "PETROV", nickname
        /// "VANYA" matches the same names with no nickname.
        /// </summary>
        private sealed class FullNameComparer : IEqualityComparer<AuthorKey>
        {
	        public Boolean Equals(AuthorKey x, AuthorKey y)
            {
                return Object.Equals(x.FirstName, y.FirstName) &&
                    Object.Equals(x.MiddleName, y.MiddleName) &&
                    Object.Equals(x.LastName, y.LastName);
            }

            public Int32 GetHashCode(AuthorKey key)
            {
                Int32 hash;
                    hash = ((key.FirstName != null ? key.FirstName.GetHashCode() : 0) * 397) ^
                           (key.MiddleName != null ? key.MiddleName.GetHashCode() : 0);
                    hash = (hash * 397) ^
                           (key.LastName != null ? key.LastName.GetHashCode() : 0);
                return hash;
            }
        }

        /// <summary>
        /// Matches when first and last names are equal and exactly one of the two keys has a middle
        /// name: "IVAN", "", "PETROV" equals "IVAN", "IVANOVICH", "PETROV", but two keys that both
        /// lack, or both have, a middle name are not equal here. The hash uses only first and last
        /// name, so such pairs land in the same bucket.
        /// </summary>
        private sealed class PartialNameComparer : IEqualityComparer<AuthorKey>
        {
	        public Boolean Equals(AuthorKey x, AuthorKey y)
            {
                return Object.Equals(x.FirstName, y.FirstName) &&
                    (String.IsNullOrEmpty(x.MiddleName) ^ String.IsNullOrEmpty(y.MiddleName)) &&
                    Object.Equals(x.LastName, y.LastName);
            }

            public Int32 GetHashCode(AuthorKey key)
            {
                Int32 hash;
                    hash = ((key.FirstName != null ? key.FirstName.GetHashCode() : 0) * 397) ^
                           (key.LastName != null ? key.LastName.GetHashCode() : 0);
                return hash;
            }
        }

        /// <summary>
        /// Supplies the data provider and connection string each load opens its DbManager with; it
        /// must be set before any table is first read.
        /// </summary>
        [Import(typeof(IConnectionProvider))]
        protected IConnectionProvider ConnectionProvider { set; private get; }

		/// <summary>
		/// Tokens kept so that OnConnectionStringChanged can unsubscribe both handlers.
		/// </summary>
		private SubscriptionToken _connectionChangedEvent;
        private SubscriptionToken _authorCatalogChangedEvent;

	    /// <summary>
	    /// Reads every author row, projecting only the id and name columns, and files each one into
	    /// the four name tables; rows with the same key under a table's comparer overwrite earlier
	    /// ones, so the last row read wins. Synonym rows are then linked to the already loaded
	    /// author with the same id, and synonyms whose author id was not loaded are dropped. Every
	    /// caller shown holds _syncRootA.
	    /// </summary>
	    private void LoadAuthors()
        {
            DbManager db = new DbManager(ConnectionProvider.DataProvider, ConnectionProvider.ConnectionString);
            try
            {
                IQueryable<Author> authors = from _a in db.GetTable<Author>()
                                                                    select new Author { Id = _a.Id, FirstName = _a.FirstName, MiddleName = _a.MiddleName, LastName = _a.LastName, NickName = _a.NickName };

                _authorsById = new AuthorById();
                _fullAuthorCatalog = new ConcurrentDictionary<AuthorKey, Author>(new AllNamesComparer());
                _fullNameAuthorCatalog = new ConcurrentDictionary<AuthorKey, Author>(new FullNameComparer());
                _partialAuthorCatalog = new ConcurrentDictionary<AuthorKey, Author>(new PartialNameComparer());
                _nickNameCatalog = new ConcurrentDictionary<AuthorKey, Author>(new NickNameComparer());
                foreach (Author author in authors)
                {
                    _authorsById.Add(author);
                    AuthorKey key = new AuthorKey(author);
                    _fullAuthorCatalog[key] = author;
                    _fullNameAuthorCatalog[key] = author;
                    _partialAuthorCatalog[key] = author;
                    // Only keys with a nickname go into the nickname table, and NickNameComparer
                    // further requires the other names to be empty for a match.
                    if (!String.IsNullOrEmpty(key.NickName))
                        _nickNameCatalog[key] = author;
                }
                // The synonym tables are created after the author loop because each synonym is
                // resolved through _authorsById, which must already hold every author.
                _fullNameSynonymCatalog = new ConcurrentDictionary<AuthorKey, Author>(new FullNameComparer());
                _partialSynonymCatalog = new ConcurrentDictionary<AuthorKey, Author>(new PartialNameComparer());

                IQueryable<Author> synonyms = from _as in db.GetTable<AuthorSynonym>()
                                                                      select new Author { Id = _as.AuthorId, FirstName = _as.FirstName, MiddleName = _as.MiddleName, LastName = _as.LastName, NickName = _as.NickName };
                foreach (Author synonym in synonyms)
                {
                    if (_authorsById.Contains(synonym.Id))
                    {
                        AuthorKey key = new AuthorKey(synonym);
                        _fullNameSynonymCatalog[key] = _authorsById[synonym.Id];
                        _partialSynonymCatalog[key] = _authorsById[synonym.Id];
                    }
                }
            }
            finally
            {
                ((IDisposable)db).Dispose();
            }
        }

        /// <summary>
        /// Loads every sequence; in compatibility mode the projection builds each one without
        /// ParentId. Names that collide once diacritics are removed and case is ignored keep the
        /// last row read.
        /// </summary>
        private void LoadSequences()
        {
            DbManager db = new DbManager(ConnectionProvider.DataProvider, ConnectionProvider.ConnectionString);
            try
            {
				IQueryable<Fb2Library.Entities.SequenceInfo> sequences;
                if (DatabaseInfoProvider.IsCompatibilityMode)
                {
                    sequences = from _s in db.GetTable<Fb2Library.Entities.SequenceInfo>()
                                                    select new Fb2Library.Entities.SequenceInfo { SequenceId = _s.SequenceId, SequenceName = _s.SequenceName };
                }
                else 
                {
				    sequences = from _s in db.GetTable<Fb2Library.Entities.SequenceInfo>()
                                                    select new Fb2Library.Entities.SequenceInfo { SequenceId = _s.SequenceId, SequenceName = _s.SequenceName, ParentId = _s.ParentId };
				}
                _sequencesCatalog = new ConcurrentDictionary<string, Fb2Library.Entities.SequenceInfo>(StringComparer.InvariantCultureIgnoreCase);
                foreach (Fb2Library.Entities.SequenceInfo sequence in sequences)
                    _sequencesCatalog[TextSanitizer.RemoveDiacritics(sequence.SequenceName)] = sequence;
            }
            finally
            {
                ((IDisposable)db).Dispose();
            }
        }

        /// <summary>
        /// Double-checked loading: the unlocked null test avoids taking the lock once loaded, and
        /// the second test inside the lock stops two threads that both saw null from loading twice.
        /// Because LoadAuthors fills every author table, whichever of these properties runs first
        /// loads the others too.
        /// </summary>
        private ConcurrentDictionary<AuthorKey, Author> FullAuthorCatalog
	    {
	        get
	        {
	            if (_fullAuthorCatalog == null)
	            {
	                lock (_syncRootA)
	                {
	                    if (_fullAuthorCatalog == null)
	                        LoadAuthors();
	                }
	            }
                return _fullAuthorCatalog;
	        }
	    }

        private ConcurrentDictionary<AuthorKey, Author> FullNameAuthorCatalog
        {
            get
            {
                if (_fullNameAuthorCatalog == null)
                {
                    lock (_syncRootA)
                    {
                        if (_fullNameAuthorCatalog == null)
                            LoadAuthors();
                    }
                }
                return _fullNameAuthorCatalog;
            }
        }

        private ConcurrentDictionary<AuthorKey, Author> PartialAuthorCatalog
        {
            get
            {
                if (_partialAuthorCatalog == null)
                {
                    lock (_syncRootA)
                    {
                        if (_partialAuthorCatalog == null)
                            LoadAuthors();
                    }
                }
                return _partialAuthorCatalog;
            }
        }

        private ConcurrentDictionary<AuthorKey, Author> NickNamesCatalog
        {
            get
            {
                if (_nickNameCatalog == null)
                {
                    lock (_syncRootA)
                    {
                        if (_nickNameCatalog == null)
                            LoadAuthors();
                    }
                }
                return _nickNameCatalog;
            }
        }

	    private ConcurrentDictionary<AuthorKey, Author> FullNameSynonymCatalog
        {
            get
            {
                if (_fullNameSynonymCatalog == null)
                {
                    lock (_syncRootA)
                    {
                        if (_fullNameSynonymCatalog == null)
                            LoadAuthors();
                    }
                }
                return _fullNameSynonymCatalog;
            }
        }

        private ConcurrentDictionary<AuthorKey, Author> PartialSynonymCatalog
        {
            get
            {
                if (_partialSynonymCatalog == null)
                {
                    lock (_syncRootA)
                    {
                        if (_partialSynonymCatalog == null)
                            LoadAuthors();
                    }
                }
                return _partialSynonymCatalog;
            }
        }

        /// <summary>
        /// Same double-checked pattern for the sequence table, under _syncRootS.
        /// </summary>
        private ConcurrentDictionary<String, Fb2Library.Entities.SequenceInfo> SequencesCatalog
        {
            get
            {
                if (_sequencesCatalog == null)
                {
                    lock (_syncRootS)
                    {
                        if (_sequencesCatalog == null)
                            LoadSequences();
                    }
                }
                return _sequencesCatalog;
            }
        }

        /// <summary>
        /// Subscribes only after base.OnImportsSatisfied has run; both handlers ask for delivery on
        /// the publisher's thread.
        /// </summary>
        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();
            _connectionChangedEvent = EventAggregator.GetEvent<ConnectionStringChangedEvent>().Subscribe(ThreadOption.PublisherThread, true, OnConnectionStringChanged);
            _authorCatalogChangedEvent = EventAggregator.GetEvent<AuthorRemovedEvent>().Subscribe(ThreadOption.PublisherThread, false, OnAuthorRemoved);
        }

        /// <summary>
        /// Keeps the loaded tables in step with a newly stored author. Loading first when needed
        /// puts the author into full tables rather than into tables a later load would replace. The
        /// synonym tables are not touched, and an author whose Id is already present makes
        /// _authorsById.Add throw before any name table changes.
        /// </summary>
        protected override void OnAuthorAdded(Author author)
        {
            base.OnAuthorAdded(author);
            lock (_syncRootA)
            {
                if (_authorsById == null)
                    LoadAuthors();
                _authorsById.Add(author);
                AuthorKey key = new AuthorKey(author);
                _fullAuthorCatalog[key] = author;
                _fullNameAuthorCatalog[key] = author;
                _partialAuthorCatalog[key] = author;
                if (!String.IsNullOrEmpty(key.NickName))
                    _nickNameCatalog[key] = author;
            }
        }

        /// <summary>
        /// Only records the id: the author stays in every table, and FindAuthor, including its
        /// node-id cache, skips it from then on. Authors without a database id are ignored.
        /// </summary>
        private void OnAuthorRemoved(AuthorRemovedEventArgs args)
        {
            if (args.Author.HasAuthorId)
                _dbDeletedAuthors.TryAdd(args.Author.Id, true);
	    }

        /// <summary>
        /// Loads the table first when needed so the new sequence is not lost to a later load, then
        /// adds it under the same diacritics-free key LoadSequences uses, replacing any sequence
        /// with the same name.
        /// </summary>
        protected override void OnSequenceAdded(Fb2Library.Entities.SequenceInfo sequence)
        {
            base.OnSequenceAdded(sequence);
            if (_sequencesCatalog == null)
            {
                lock (_syncRootS)
                {
                    if (_sequencesCatalog == null)
                        LoadSequences();
                }
            }
            _sequencesCatalog[TextSanitizer.RemoveDiacritics(sequence.SequenceName)] = sequence;
        }

        /// <summary>
        /// Stops listening for both events; the loaded tables and caches are left as they are.
        /// </summary>
        private void OnConnectionStringChanged(System.EventArgs args)
        {
            EventAggregator.GetEvent<ConnectionStringChangedEvent>().Unsubscribe(_connectionChangedEvent);
            EventAggregator.GetEvent<AuthorRemovedEvent>().Unsubscribe(_authorCatalogChangedEvent);
        }

        /// <summary>
        /// Resolves an author node first by the node's own Id through _authorXmlDbCache, then by
        /// name through each table in the order CreateCatalogs gives, returning the first author
        /// not marked removed, or null. For example, a node "Ivan Petrov" with no middle name and
        /// no synonym fails the all-names and full-name tables against a stored "Ivan Ivanovich
        /// Petrov" and is found by the partial table.
        /// </summary>
        public override Author FindAuthor(IAuthorInfoNode node, DbManager db)
        {
            // A cached hit on a removed author falls through to the name search instead of
            // returning null.
            if (!String.IsNullOrEmpty(node.Id) && _authorXmlDbCache.ContainsKey(node.Id))
            {
                Author cached = _authorXmlDbCache[node.Id];
                if (!_dbDeletedAuthors.ContainsKey(cached.Id))
                    return cached;
            }

            // Reading Value runs CreateCatalogs once, which triggers the author load if no table
            // is loaded yet.
            IDictionary<AuthorKey, Author>[] catalogs = _catalogs.Value;
            AuthorKey key = new AuthorKey(node);
            foreach (IDictionary<AuthorKey, Author> catalog in catalogs)
            {
                if(catalog.ContainsKey(key))
                {
                    var author = catalog[key];
                    // A removed author in an earlier table does not end the search; a later table
                    // may still yield a different author.
                    if (!_dbDeletedAuthors.ContainsKey(author.Id))
                    {
                        // Only successful name matches are cached by node Id; nodes without an Id
                        // are looked up by name every time.
                        if (!String.IsNullOrEmpty(node.Id))
                            _authorXmlDbCache.TryAdd(node.Id, author);
                        return author;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up the node's name with diacritics removed; on a hit it returns a new SequenceInfo
        /// built from the stored one, so setting the node's number changes that new instance and
        /// not the table entry.
        /// </summary>
        protected override Fb2Library.Entities.SequenceInfo FindSequence(ISequenceInfoNode node, DbManager db)
        {
            String name = TextSanitizer.RemoveDiacritics(node.Name);
            ConcurrentDictionary<String, Fb2Library.Entities.SequenceInfo> catalog = SequencesCatalog;
            if (catalog.ContainsKey(name))
            {
                Fb2Library.Entities.SequenceInfo sequence = new Fb2Library.Entities.SequenceInfo(catalog[name]);
                sequence.SequenceNumber = node.Number;
                return sequence;
            }
            return null;
        }

        /// <summary>
        /// Ordered from strictest to loosest: synonym matches come first, then exact, full-name,
        /// partial and nickname matches against the authors' own names. Reading these properties is
        /// what triggers LoadAuthors.
        /// </summary>
        private IDictionary<AuthorKey, Author>[] CreateCatalogs()
        {
            return new IDictionary<AuthorKey, Author>[]
            {
                FullNameSynonymCatalog,
                PartialSynonymCatalog,
                FullAuthorCatalog,
                FullNameAuthorCatalog,
                PartialAuthorCatalog,
                NickNamesCatalog
            };
        }
    }
