using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Entities;
using Fb2Library.Events;
using Fb2Library.Import;
using Fb2Library.ObjectModel;
using Fb2Library.Services;

/// <summary>
/// Writing a book's metadata: the record built from the document, the authors, series and genre
/// groups it names, and the book's author, series and genre links.
/// </summary>
internal partial class DataAccessBase : IStandardDataAccessProvider
{
	[Import(typeof(GroupCatalog))]
	protected GroupCatalog GenreTable { get; set; }

	/// <summary>
	/// Looks up or creates the people and series the document names, rewrites the fields
	/// updateFields selects and, with Authors (with the translators and document authors),
	/// Sequences and Genres, the book's links to them.
	/// Authors and series created on the way are announced through OnAuthorAdded and OnSequenceAdded once the record
	/// is written, then the book through BookAddedEvent, or, when it was in the library, BookUpdatedEvent with its links
	/// before and after.
	/// </summary>
	public IDataAccessResult UpdateFictionBook(DbManager db, BookInfo book, IFictionBook fictionBook, UpdateBookFields updateFields)
	{
		var transaction = new DataAccessTransaction();
		List<Author> authors = fictionBook.TitleInfo.Authors.Select(a => FindOrCreateAuthor(a, db, transaction)).ToList();
		List<Author> translators = fictionBook.TitleInfo.Translators.Select(a => FindOrCreateTranslator(a, db, transaction)).ToList();
		List<Author> documentAuthors = fictionBook.DocumentInfo.Authors.Select(a => FindOrCreateDocumentAuthor(a, db)).ToList();
		List<Fb2Library.Entities.SequenceInfo> sequences = fictionBook.TitleInfo.Sequences.Select(s => FindOrCreateSequence(s, db, transaction)).ToList();
		List<IGenreInfoNode> internalGenres = fictionBook.TitleInfo.Genres.ToList();
		List<SettingGroup> genres = internalGenres.Select(g => GenreTable[g.Genre]).Where(g => g != null).Distinct().ToList();

		bool isNew = book.BookId == 0;
		if (isNew)
		{
			BookInfo created = CreateBookInfo(fictionBook, authors, translators, documentAuthors, sequences, internalGenres, genres);
			created.BookId = book.BookId = Convert.ToInt32(db.GetTable<BookInfo>().InsertWithIdentity(() => new BookInfo { BookTitle = created.BookTitle, Genrelist = created.Genrelist, Userid = created.Userid, Id = created.Id, FilePath = created.FilePath, FileDate = created.FileDate, DateInserted = created.DateInserted }));
		}
		BookInfo info = BuildUpdatedBookInfo(book.BookId, fictionBook, updateFields, authors, translators, documentAuthors, sequences, internalGenres, genres);
		int[][] linksBefore = isNew ? null : BookLinks(db, info.BookId);
		UpdateBookRecord(db, updateFields, info, fictionBook);
		if ((updateFields & UpdateBookFields.Authors) == UpdateBookFields.Authors)
		{
			db.GetTable<BookAuthor>().Where(x => x.BookId == info.BookId).Delete();
			SaveBookAuthors(db, authors, info);
			db.GetTable<BookTranslator>().Where(x => x.BookId == info.BookId).Delete();
			foreach (Author translator in translators)
				db.GetTable<BookTranslator>().Insert(() => new BookTranslator { BookId = info.BookId, AuthorId = translator.Id });
			db.GetTable<BookDocAuthor>().Where(x => x.BookId == info.BookId).Delete();
			for (int i = 0; i < documentAuthors.Count; i++)
				db.GetTable<BookDocAuthor>().Insert(() => new BookDocAuthor { BookId = info.BookId, AuthorId = documentAuthors[i].Id, SortKey = i });
		}
		if ((updateFields & UpdateBookFields.Sequences) == UpdateBookFields.Sequences)
		{
			db.GetTable<BookSequence>().Where(x => x.BookId == info.BookId).Delete();
			foreach (Fb2Library.Entities.SequenceInfo sequence in sequences)
			{
				string number = SequenceNumberText(sequence);
				db.GetTable<BookSequence>().Insert(() => new BookSequence { BookId = info.BookId, SequenceId = sequence.SequenceId, SequenceNumber = number });
			}
		}
		if ((updateFields & UpdateBookFields.Genres) == UpdateBookFields.Genres)
		{
			db.GetTable<BookGenre>().Where(x => x.BookId == info.BookId).Delete();
			foreach (string genre in internalGenres.Select(g => g.Genre).Distinct())
				db.GetTable<BookGenre>().Insert(() => new BookGenre { BookId = info.BookId, GenreId = genre });
		}
		foreach (Author author in transaction.AddedAuthors)
			OnAuthorAdded(author);
		foreach (Fb2Library.Entities.SequenceInfo sequence in transaction.AddedSequences)
			OnSequenceAdded(sequence);
		if (isNew)
		{
			EventAggregator.GetEvent<BookAddedEvent>().Publish(new BookAddedEventArgs(info, authors, sequences));
		}
		else
		{
			int[][] links = BookLinks(db, info.BookId);
			EventAggregator.GetEvent<BookUpdatedEvent>().Publish(new BookUpdatedEventArgs(info, linksBefore[0], links[0], linksBefore[1], links[1]));
		}
		return new DataAccessResult(book.FileName, updateFields, info);
	}

	/// <summary>
	/// The ids of the authors and of the series the book is linked to.
	/// </summary>
	internal static int[][] BookLinks(DbManager db, int bookId)
	{
		return new[] { db.GetTable<BookAuthor>().Where(x => x.BookId == bookId).Select(x => x.AuthorId).ToArray(),
			db.GetTable<BookSequence>().Where(x => x.BookId == bookId).Select(x => x.SequenceId).ToArray() };
	}

	/// <summary>
	/// The record of a new book: its people, series and genres, the title, and the time it is inserted.
	/// </summary>
	protected virtual BookInfo CreateBookInfo(IFictionBook book, List<Author> authorList, List<Author> translatorList, List<Author> documentAuthorList, List<Fb2Library.Entities.SequenceInfo> sequenceInfoList, List<IGenreInfoNode> internalGenreList, List<SettingGroup> genreList)
	{
		var info = new BookInfo(authorList, translatorList, documentAuthorList, sequenceInfoList, internalGenreList);
		info.BookTitle = book.TitleInfo.BookTitle;
		info.Genrelist = TextSanitizer.JoinAll(fb2LibConfiguration.DefaultListDelimiter, genreList);
		info.Userid = Gblid();
		info.DateInserted = DateTime.Now;
		return info;
	}

	/// <summary>
	/// The fields of an existing book that updateBookFields selects, the series being the first one
	/// the document names; and always what the import's duplicate check reads (the document id and
	/// version, the file size).
	/// </summary>
	protected virtual BookInfo BuildUpdatedBookInfo(int bookId, IFictionBook book, UpdateBookFields updateBookFields, List<Author> authorList, List<Author> translatorList, List<Author> documentAuthorList, List<Fb2Library.Entities.SequenceInfo> sequenceInfoList, List<IGenreInfoNode> internalGenreList, List<SettingGroup> genreList)
	{
		var info = new BookInfo(authorList, translatorList, documentAuthorList, sequenceInfoList, internalGenreList);
		info.BookId = bookId;
		if ((updateBookFields & UpdateBookFields.BookTitle) == UpdateBookFields.BookTitle)
			info.BookTitle = book.TitleInfo.BookTitle;
		if ((updateBookFields & UpdateBookFields.Genres) == UpdateBookFields.Genres)
			info.Genrelist = TextSanitizer.JoinAll(fb2LibConfiguration.DefaultListDelimiter, genreList);
		if ((updateBookFields & UpdateBookFields.Authors) == UpdateBookFields.Authors)
			info.AuthorList = TextSanitizer.JoinAll(fb2LibConfiguration.DefaultListDelimiter, authorList);
		if ((updateBookFields & UpdateBookFields.Sequences) == UpdateBookFields.Sequences && sequenceInfoList.Count > 0)
		{
			info.SequenceId = sequenceInfoList[0].SequenceId;
			info.Sequence = sequenceInfoList[0].SequenceName;
			info.SequenceNumber = SequenceNumberText(sequenceInfoList[0]);
		}
		if ((updateBookFields & UpdateBookFields.Annotation) == UpdateBookFields.Annotation && book.TitleInfo.Annotation != null)
			info.Annotation = book.TitleInfo.Annotation.Annotation;
		if ((updateBookFields & UpdateBookFields.UpdateDate) == UpdateBookFields.UpdateDate)
			info.DateUpdated = DateTime.Now;
		info.Id = book.DocumentInfo.Id;
		info.Version = VersionHelpers.NormalizeVersionString(book.DocumentInfo.Version ?? 0);
		var container = book as IDocumentContainer;
		if (container != null)
			info.FileSize = container.FileSize;
		info.Userid = Gblid();
		return info;
	}

	/// <summary>
	/// A book's number in a series as the book rows and series links keep it: text, or null.
	/// </summary>
	private static string SequenceNumberText(Fb2Library.Entities.SequenceInfo sequence)
	{
		return sequence.SequenceNumber.HasValue ? sequence.SequenceNumber.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : null;
	}

	/// <summary>
	/// Writes the selected fields of bookInfo to the book's row, and its document id, version and
	/// file size; the others keep their values.
	/// </summary>
	protected virtual void UpdateBookRecord(DbManager db, UpdateBookFields updateBookFields, BookInfo bookInfo, IFictionBook book)
	{
		IQueryable<BookInfo> row = db.GetTable<BookInfo>().Where(b => b.BookId == bookInfo.BookId);
		if ((updateBookFields & UpdateBookFields.BookTitle) == UpdateBookFields.BookTitle)
			row.Set(b => b.BookTitle, bookInfo.BookTitle).Update();
		if ((updateBookFields & UpdateBookFields.Genres) == UpdateBookFields.Genres)
			row.Set(b => b.Genrelist, bookInfo.Genrelist).Update();
		if ((updateBookFields & UpdateBookFields.Authors) == UpdateBookFields.Authors)
			row.Set(b => b.AuthorList, bookInfo.AuthorList).Update();
		if ((updateBookFields & UpdateBookFields.Sequences) == UpdateBookFields.Sequences && bookInfo.SequenceId.HasValue)
			row.Set(b => b.SequenceId, bookInfo.SequenceId).Set(b => b.Sequence, bookInfo.Sequence).Set(b => b.SequenceNumber, bookInfo.SequenceNumber).Update();
		if ((updateBookFields & UpdateBookFields.Annotation) == UpdateBookFields.Annotation)
			row.Set(b => b.Annotation, bookInfo.Annotation).Update();
		if ((updateBookFields & UpdateBookFields.UpdateDate) == UpdateBookFields.UpdateDate)
			row.Set(b => b.DateUpdated, bookInfo.DateUpdated).Update();
		if ((updateBookFields & UpdateBookFields.Coverpage) == UpdateBookFields.Coverpage)
			SaveCoverpage(db, bookInfo, book);
		row.Set(b => b.Id, bookInfo.Id).Set(b => b.Version, bookInfo.Version).Update();
		if (bookInfo.FileSize.HasValue)
			row.Set(b => b.FileSize, bookInfo.FileSize).Update();
	}

	/// <summary>
	/// Stores the document's cover image in the book's row.
	/// </summary>
	protected virtual void SaveCoverpage(DbManager db, BookInfo bookInfo, IFictionBook book)
	{
		db.GetTable<BookInfo>().Where(b => b.BookId == bookInfo.BookId).Set(b => b.Coverpage, book.CoverpageImage).Update();
	}

	/// <summary>
	/// Links the authors to the book in the list's order.
	/// </summary>
	protected virtual void SaveBookAuthors(DbManager db, List<Author> authorList, BookInfo bookInfo)
	{
		foreach (Author author in authorList)
			db.GetTable<BookAuthor>().Insert(() => new BookAuthor { BookId = bookInfo.BookId, AuthorId = author.Id });
	}

	private sealed class DataAccessTransaction : IDataAccessTransaction
	{
		private readonly List<Author> addedAuthors = new List<Author>();
		private readonly List<Fb2Library.Entities.SequenceInfo> addedSequences = new List<Fb2Library.Entities.SequenceInfo>();

		public IList<Author> AddedAuthors
		{
			get { return this.addedAuthors; }
		}

		public IList<Fb2Library.Entities.SequenceInfo> AddedSequences
		{
			get { return this.addedSequences; }
		}
	}

	private sealed class DataAccessResult : IDataAccessResult
	{
		public DataAccessResult(string fileName, UpdateBookFields bookProperties, BookInfo bookInfo)
		{
			FileName = fileName;
			BookProperties = bookProperties;
			BookInfo = bookInfo;
		}

		public string FileName { get; private set; }

		public UpdateBookFields BookProperties { get; private set; }

		public BookInfo BookInfo { get; private set; }
	}
}
