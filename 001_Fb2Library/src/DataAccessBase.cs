using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Import;
using Fb2Library.ObjectModel;
using Fb2Library.Providers;

/// <summary>
/// The access provider for a library reached through the program's standard mappings: authors,
/// translators, document authors and series are looked up and created through the entity tables.
/// The derived providers replace single lookups with their own SQL or caches. NonShared, so every
/// access provider a connection hands out is a new instance. It is also the standard access provider
/// the SQL Server module asks for.
/// </summary>
[Export(typeof(DataAccessBase))]
[Export(typeof(IStandardDataAccessProvider))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal partial class DataAccessBase : IPartImportsSatisfiedNotification
{
	/// <summary>
	/// The parameters and queries the SQL lookups of the embedded Firebird providers take: by all
	/// four names, by first, middle and last name, by first and last name, and by nickname alone.
	/// </summary>
	protected const string PARAM_FIRST_NAME = "AFIRSTNAME_P";
	protected const string PARAM_MIDDLE_NAME = "AMIDDLENAME_P";
	protected const string PARAM_LAST_NAME = "ALASTNAME_P";
	protected const string PARAM_NICK_NAME = "ANICKNAME_P";
	protected const string SELECT_AUTHOR_BY_AUTHOR_INFO_LOCAL = "SELECT FIRST 1 AuthorId, FirstName, MiddleName, LastName, NickName FROM Authors WHERE FirstName IS NOT DISTINCT FROM @AFIRSTNAME_P AND MiddleName IS NOT DISTINCT FROM @AMIDDLENAME_P AND LastName IS NOT DISTINCT FROM @ALASTNAME_P AND NickName IS NOT DISTINCT FROM @ANICKNAME_P";
	protected const string SELECT_AUTHOR_LOCAL = "SELECT FIRST 1 AuthorId, FirstName, MiddleName, LastName, NickName FROM Authors WHERE FirstName = @AFIRSTNAME_P AND COALESCE(MiddleName, '') = @AMIDDLENAME_P AND LastName = @ALASTNAME_P";
	protected const string SELECT_AUTHOR = "SELECT FIRST 1 AuthorId, FirstName, MiddleName, LastName, NickName FROM Authors WHERE FirstName = @AFIRSTNAME_P AND LastName = @ALASTNAME_P AND (MiddleName = @AMIDDLENAME_P OR MiddleName IS NULL)";
	protected const string SELECT_AUTHOR_BY_NICKNAME = "SELECT FIRST 1 AuthorId, FirstName, MiddleName, LastName, NickName FROM Authors WHERE FirstName IS NULL AND LastName IS NULL AND NickName = @ANICKNAME_P";

	/// <summary>
	/// The separator of the lists a book row keeps as text (genres, authors, source URLs).
	/// </summary>
	protected readonly ListSettings fb2LibConfiguration = new ListSettings();

	[Import(typeof(IConnectionProvider))]
	protected IConnectionProvider ConnectionProvider { get; set; }

	[Import(typeof(IDatabaseInfoProvider))]
	protected IDatabaseInfoProvider DatabaseInfoProvider { get; set; }

	[Import(typeof(IEventAggregator))]
	protected IEventAggregator EventAggregator { get; set; }

	[Import(typeof(IUserInfoProvider))]
	protected IUserInfoProvider UserInfoProvider { get; set; }

	public virtual void OnImportsSatisfied()
	{
	}

	/// <summary>
	/// The user a new or updated book row is written for.
	/// </summary>
	protected int Gblid()
	{
		return UserInfoProvider.CurrentUserId;
	}

	#region authors

	/// <summary>
	/// The author by its stored names first, then through its synonyms; null when neither matches.
	/// </summary>
	public virtual Author FindAuthor(IAuthorInfoNode author, DbManager db)
	{
		return FindAuthorByName(author, db) ?? FindAuthorByNameAlt(author, db);
	}

	protected virtual Author FindAuthorByName(IAuthorInfoNode author, DbManager db)
	{
		return MatchNames(db.GetTable<Author>(), author)
			.Select(a => new Author { Id = a.Id, FirstName = a.FirstName, MiddleName = a.MiddleName, LastName = a.LastName, NickName = a.NickName })
			.FirstOrDefault();
	}

	/// <summary>
	/// The author one of whose synonyms carries the names.
	/// </summary>
	protected virtual Author FindAuthorByNameAlt(IAuthorInfoNode author, DbManager db)
	{
		return (from s in MatchNames(db.GetTable<AuthorSynonym>(), author)
				join a in db.GetTable<Author>() on s.AuthorId equals a.Id
				select new Author { Id = a.Id, FirstName = a.FirstName, MiddleName = a.MiddleName, LastName = a.LastName, NickName = a.NickName })
			.FirstOrDefault();
	}

	/// <summary>
	/// The document author with the names; Id is its AuthorId.
	/// </summary>
	protected virtual Author FindAuthorByFullName(IAuthorInfoNode author, DbManager db)
	{
		return MatchNames(db.GetTable<DocumentAuthor>(), author)
			.Select(a => new Author { Id = a.AuthorId, FirstName = a.FirstName, MiddleName = a.MiddleName, LastName = a.LastName, NickName = a.NickName })
			.FirstOrDefault();
	}

	/// <summary>
	/// The translator with the names; Id is its AuthorId.
	/// </summary>
	protected virtual Author FindAuthorByNameParts(IAuthorInfoNode author, DbManager db)
	{
		return MatchNames(db.GetTable<Translator>(), author)
			.Select(a => new Author { Id = a.AuthorId, FirstName = a.FirstName, MiddleName = a.MiddleName, LastName = a.LastName, NickName = a.NickName })
			.FirstOrDefault();
	}

	protected virtual Author FindDocumentAuthor(IAuthorInfoNode author, DbManager db)
	{
		return FindAuthorByFullName(author, db);
	}

	protected virtual Author FindTranslator(IAuthorInfoNode author, DbManager db)
	{
		return FindAuthorByNameParts(author, db);
	}

	/// <summary>
	/// Names match part by part; a missing part matches only a missing one, and a missing middle
	/// name in the table matches any.
	/// </summary>
	private static IQueryable<T> MatchNames<T>(IQueryable<T> table, IAuthorInfoNode author) where T : class
	{
		string firstName = TextSanitizer.NullIfEmpty(author.FirstName);
		string middleName = TextSanitizer.NullIfEmpty(author.MiddleName);
		string lastName = TextSanitizer.NullIfEmpty(author.LastName);
		string nickName = TextSanitizer.NullIfEmpty(author.NickName);
		return table.Where(NameFilter<T>(firstName, middleName, lastName, nickName));
	}

	private static System.Linq.Expressions.Expression<Func<T, bool>> NameFilter<T>(string firstName, string middleName, string lastName, string nickName)
	{
		var p = System.Linq.Expressions.Expression.Parameter(typeof(T), "a");
		Func<string, string, System.Linq.Expressions.Expression> equal = (member, value) =>
			System.Linq.Expressions.Expression.Equal(System.Linq.Expressions.Expression.Property(p, member), System.Linq.Expressions.Expression.Constant(value, typeof(string)));
		var body = System.Linq.Expressions.Expression.AndAlso(equal("FirstName", firstName), equal("LastName", lastName));
		body = System.Linq.Expressions.Expression.AndAlso(body, lastName == null && firstName == null ? equal("NickName", nickName) : (System.Linq.Expressions.Expression)System.Linq.Expressions.Expression.Constant(true));
		if (middleName != null)
			body = System.Linq.Expressions.Expression.AndAlso(body, System.Linq.Expressions.Expression.OrElse(equal("MiddleName", middleName), equal("MiddleName", null)));
		return System.Linq.Expressions.Expression.Lambda<Func<T, bool>>(body, p);
	}

	private Author NewAuthor(IAuthorInfoNode authorInfo)
	{
		var author = new Author
		{
			FirstName = TextSanitizer.NullIfEmpty(authorInfo.FirstName),
			MiddleName = TextSanitizer.NullIfEmpty(authorInfo.MiddleName),
			LastName = TextSanitizer.NullIfEmpty(authorInfo.LastName),
			NickName = TextSanitizer.NullIfEmpty(authorInfo.NickName)
		};
		if (authorInfo.Email.Count > 0)
			author.EMail = TextSanitizer.JoinItems(fb2LibConfiguration.DefaultListDelimiter, authorInfo.Email);
		if (authorInfo.Homepage.Count > 0)
			author.Homepage = TextSanitizer.JoinItems(fb2LibConfiguration.DefaultListDelimiter, authorInfo.Homepage);
		return author;
	}

	/// <summary>
	/// A new author is written to the author table and recorded in the transaction with the full and display names
	/// the library stored for it.
	/// </summary>
	public virtual Author FindOrCreateAuthor(IAuthorInfoNode authorInfo, DbManager db, IDataAccessTransaction transaction)
	{
		Author author = FindAuthor(authorInfo, db);
		if (author != null)
			return author;
		author = NewAuthor(authorInfo);
		author.Info = authorInfo.AuthorInfo;
		author.Id = Convert.ToInt32(db.GetTable<Author>().InsertWithIdentity(() => new Author { FirstName = author.FirstName, MiddleName = author.MiddleName, LastName = author.LastName, NickName = author.NickName, EMail = author.EMail, Homepage = author.Homepage, Info = author.Info }));
		Author stored = db.GetTable<Author>().Where(a => a.AuthorId == author.AuthorId).Select(a => new Author { FullName = a.FullName, DisplayName = a.DisplayName }).First();
		author.FullName = stored.FullName;
		author.DisplayName = stored.DisplayName;
		transaction.AddedAuthors.Add(author);
		return author;
	}

	public virtual Author FindOrCreateDocumentAuthor(IAuthorInfoNode authorInfo, DbManager db)
	{
		Author author = FindDocumentAuthor(authorInfo, db);
		if (author != null)
			return author;
		author = NewAuthor(authorInfo);
		author.Id = Convert.ToInt32(db.GetTable<DocumentAuthor>().InsertWithIdentity(() => new DocumentAuthor { FirstName = author.FirstName, MiddleName = author.MiddleName, LastName = author.LastName, NickName = author.NickName }));
		return author;
	}

	public virtual Author FindOrCreateTranslator(IAuthorInfoNode translatorInfo, DbManager db, IDataAccessTransaction transaction)
	{
		Author translator = FindTranslator(translatorInfo, db);
		if (translator != null)
			return translator;
		translator = NewAuthor(translatorInfo);
		translator.Id = Convert.ToInt32(db.GetTable<Translator>().InsertWithIdentity(() => new Translator { FirstName = translator.FirstName, MiddleName = translator.MiddleName, LastName = translator.LastName, NickName = translator.NickName, EMail = translator.EMail, Homepage = translator.Homepage }));
		return translator;
	}

	/// <summary>
	/// Called for each author a finished write created; announces it through AuthorAddedEvent.
	/// </summary>
	protected virtual void OnAuthorAdded(Author author)
	{
		EventAggregator.GetEvent<Fb2Library.Events.AuthorAddedEvent>().Publish(new Fb2Library.Events.AuthorAddedEventArgs(author));
	}

	#endregion

	#region series

	protected virtual Fb2Library.Entities.SequenceInfo FindSequence(ISequenceInfoNode node, DbManager db)
	{
		return FindSequenceInfo(node, db);
	}

	/// <summary>
	/// The series by its name, carrying the node's number.
	/// </summary>
	protected virtual Fb2Library.Entities.SequenceInfo FindSequenceInfo(ISequenceInfoNode node, DbManager db)
	{
		Fb2Library.Entities.SequenceInfo sequence = db.GetTable<Fb2Library.Entities.SequenceInfo>().Where(s => s.SequenceName == node.Name)
			.Select(s => new Fb2Library.Entities.SequenceInfo { SequenceId = s.SequenceId, SequenceName = s.SequenceName })
			.FirstOrDefault();
		if (sequence != null)
			sequence.SequenceNumber = node.Number;
		return sequence;
	}

	protected Fb2Library.Entities.SequenceInfo FindOrCreateSequence(ISequenceInfoNode node, DbManager db, IDataAccessTransaction transaction)
	{
		Fb2Library.Entities.SequenceInfo sequence = FindSequence(node, db);
		if (sequence != null)
			return sequence;
		sequence = new Fb2Library.Entities.SequenceInfo { SequenceName = node.Name };
		sequence.SequenceId = Convert.ToInt32(db.GetTable<Fb2Library.Entities.SequenceInfo>().InsertWithIdentity(() => new Fb2Library.Entities.SequenceInfo { SequenceName = node.Name }));
		transaction.AddedSequences.Add(sequence);
		return new Fb2Library.Entities.SequenceInfo(sequence) { SequenceNumber = node.Number };
	}

	/// <summary>
	/// Called for each series a finished write created; announces it through SequenceAddedEvent.
	/// </summary>
	protected virtual void OnSequenceAdded(Fb2Library.Entities.SequenceInfo sequence)
	{
		EventAggregator.GetEvent<Fb2Library.Events.SequenceAddedEvent>().Publish(new Fb2Library.Events.SequenceAddedEventArgs(sequence));
	}

	#endregion

	/// <summary>
	/// The books whose document id is the one the document carries.
	/// </summary>
	public virtual IEnumerable<BookInfo> LoadBookInfoBySurrogateId(DbManager db, IFictionBook book)
	{
		string id = book.DocumentInfo.Id;
		return db.GetTable<BookInfo>().Where(b => b.SurrogateId == id).ToList();
	}

	/// <summary>
	/// The standard mappings keep no statistics of their own.
	/// </summary>
	public virtual void UpdateStatistics(DbManager db)
	{
	}

	protected internal sealed class ListSettings
	{
		public string DefaultListDelimiter
		{
			get { return ", "; }
		}
	}
}
