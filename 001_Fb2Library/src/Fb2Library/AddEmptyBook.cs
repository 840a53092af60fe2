using System;
using System.Windows.Navigation;
using BLToolkit.Data;
using Fb2Library.Entities;
using Fb2Library.Providers;
using Fb2Library.Services;

namespace Fb2Library
{
	/// <summary>
	/// "Add a new book..." of the author, series and genre lists (their AddEmptyBookCommand): an empty
	/// book under the selected author, series or genre, written through the library's access provider
	/// as the import writes a book, then opened in book-info editing as EditBookInfoCommand opens one.
	/// </summary>
	internal static class AddEmptyBook
	{
		public static void Execute(IConnectionProvider connectionProvider, NavigationService navigationService, object owner)
		{
			BookInfo book = Write(connectionProvider, owner);
			Uri uri = new Uri(string.Format(StringTable.ejy(2004201659), book.BookId), UriKind.Relative);
			navigationService.Navigate(new BookNavigationTarget2(uri, book));
		}

		/// <summary>
		/// The new book, its id set, linked to the owner: an author, a series or a genre.
		/// </summary>
		public static BookInfo Write(IConnectionProvider connectionProvider, object owner)
		{
			LibraryBookNode document = new LibraryBookNode();
			Author author = owner as Author;
			if (author != null)
				document.Authors.Add(new Author2(null, author.FirstName, author.MiddleName, author.LastName, author.NickName));
			Fb2Library.Entities.SequenceInfo sequence = owner as Fb2Library.Entities.SequenceInfo;
			if (sequence != null)
				document.Sequences.Add(new SequenceInfoNode { Name = sequence.SequenceName });
			GenreInfo genre = owner as GenreInfo;
			if (genre != null)
				document.Genres.Add(new GenreInfoNode { Genre = genre.GenreCode });
			BookInfo book = new BookInfo();
			using (DbManager db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
				connectionProvider.CreateAccessProvider().UpdateFictionBook(db, book, document, UpdateBookFields.All);
			return book;
		}
	}
}
