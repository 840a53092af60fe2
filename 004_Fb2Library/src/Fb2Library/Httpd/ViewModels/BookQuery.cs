/*
 * Turns book rows into view models for catalogue pages. LoadPage picks a sorted page from a set of
 * ids, and Load fetches given ids in the caller's order. Both finish with Fill, which attaches
 * authors, genres and MIME types. Authors and genres are each read with one query for the whole
 * list and matched back to their books by id.
 */
using System.Collections.Generic;
using System.Linq;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Entities;
using Fb2Library.Services;

namespace Fb2Library.Httpd.ViewModels
{
    /// <summary>
    /// Reads the books of a catalogue page with their authors, genres and MIME types.
    /// </summary>
    internal static class BookQuery
    {
        /// <summary>
        /// Page pageNo (from 0) of pageSize books among bookIds, by title; hasMoreItems tells
        /// whether a book follows the page.
        /// </summary>
        public static List<BookViewModel> LoadPage(DbManager db, IQueryable<int> bookIds, IMimeDatabase mimeDatabase, int pageNo, int pageSize, out bool hasMoreItems)
        {
            // BookId breaks ties between equal titles, so a book keeps its place from page to
            // page. One row more than the page size is taken to learn whether another page
            // follows: with pageSize 20 and pageNo 2, the query skips 40 rows and takes up to 21.
            List<BookViewModel> books = (from b in db.GetTable<BookInfo>()
                                         where bookIds.Contains(b.BookId)
                                         orderby b.BookTitle, b.BookId
                                         select b)
                .Skip(pageNo * pageSize)
                .Take(pageSize + 1)
                .AsEnumerable()
                .Select(ToViewModel)
                .ToList();
            // In that example, a 21st row belongs to the next page and is dropped at index
            // pageSize.
            hasMoreItems = books.Count > pageSize;
            if (hasMoreItems)
            {
                books.RemoveAt(pageSize);
            }
            Fill(db, books, mimeDatabase);
            return books;
        }

        /// <summary>
        /// The books of the given ids, in that order; an id with no book is passed over.
        /// </summary>
        public static List<BookViewModel> Load(DbManager db, IList<int> ids, IMimeDatabase mimeDatabase)
        {
            Dictionary<int, BookViewModel> found = (from b in db.GetTable<BookInfo>()
                                                    where ids.Contains(b.BookId)
                                                    select b)
                .AsEnumerable()
                .Select(ToViewModel)
                .ToDictionary(x => x.BookId);
            // Rebuilds the caller's order from the dictionary, since the query has no orderby and
            // returns rows in no set order.
            List<BookViewModel> books = ids.Where(found.ContainsKey).Select(x => found[x]).ToList();
            Fill(db, books, mimeDatabase);
            return books;
        }

        private static BookViewModel ToViewModel(BookInfo b)
        {
            return new BookViewModel
            {
                BookId = b.BookId,
                BookTitle = b.BookTitle,
                Annotation = b.Annotation,
                Lang = b.Lang,
                Extension = b.Extension,
                FileUrl = b.FileName,
                BookCreated = b.DateInserted,
                BookUpdated = b.DateUpdated
            };
        }

        /// <summary>
        /// Adds each book's authors and genres and sets its MIME type from the extension.
        /// </summary>
        public static void Fill(DbManager db, IList<BookViewModel> books, IMimeDatabase mimeDatabase)
        {
            // Indexes the books by id so the author and genre rows below can find their book.
            var collection = new BookCollection();
            foreach (BookViewModel book in books)
            {
                collection.Add(book);
                book.MimeType = mimeDatabase.GetFileType(book.Extension);
                book.FileMimeType = book.MimeType;
            }
            List<int> ids = books.Select(x => x.BookId).ToList();
            var authors = from ba in db.GetTable<BookAuthor>()
                          join a in db.GetTable<Author>() on ba.AuthorId equals a.Id
                          where ids.Contains(ba.BookId)
                          select new { ba.BookId, Author = a };
            // ToList runs the join once; a row whose book is not in the collection is passed over.
            foreach (var x in authors.ToList())
            {
                BookViewModel book;
                if (collection.TryGetValue(x.BookId, out book))
                {
                    book.AddAuthor(x.Author);
                }
            }
            // Genres are joined on their Name, which is the value BookGenre stores as GenreId.
            var genres = from bg in db.GetTable<BookGenre>()
                         join g in db.GetTable<GenreInfo>() on bg.GenreId equals g.Name
                         where ids.Contains(bg.BookId)
                         select new { bg.BookId, Genre = g };
            foreach (var x in genres.ToList())
            {
                BookViewModel book;
                if (collection.TryGetValue(x.BookId, out book))
                {
                    book.AddGenre(x.Genre);
                }
            }
        }
    }
}
