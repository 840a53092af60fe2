/*
 * Loads a book's authors, genres, series and cover once composition has supplied its imports.
 * Everything is read in OnImportsSatisfied. Before that, Authors is an empty list while Genres and
 * Sequences are null, so HasGenres and HasSequences may only be read after composition.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using BLToolkit.Data;
using Fb2Library.Entities;
using Fb2Library.Providers;
using Fb2Library.Services;

namespace Fb2Library.Models
{
	internal sealed partial class BookInfoViewModel : BookInfo, IPartImportsSatisfiedNotification
	{
		private IConnectionProvider connectionProvider;
		private IDatabaseInfoProvider databaseInfoProvider;
		private IImageLoadingService loadingService;
		private byte[] coverpage;
		private ICollection<Author> authors;
		private ICollection<GenreInfo> genres;
		private ICollection<SequenceInfo> sequences;

		/// <summary>
		/// Starting with an empty list lets HasAuthors answer false before composition.
		/// </summary>
		public BookInfoViewModel()
		{
			this.authors = new List<Author>();
		}

		[Import(typeof(IConnectionProvider))]
		protected IConnectionProvider ConnectionProvider
		{
			set
			{
				this.connectionProvider = value;
			}
		}

		[Import(typeof(IDatabaseInfoProvider))]
		protected IDatabaseInfoProvider DatabaseInfoProvider
		{
			set
			{
				this.databaseInfoProvider = value;
			}
		}

		[Import(typeof(IImageLoadingService))]
		protected IImageLoadingService LoadingService
		{
			set
			{
				this.loadingService = value;
			}
		}

		public byte[] Coverpage
		{
			get
			{
				return this.coverpage;
			}
		}

		public IEnumerable<Author> Authors
		{
			get
			{
				return this.authors;
			}
		}

		public IEnumerable<GenreInfo> Genres
		{
			get
			{
				return this.genres;
			}
		}

		public IEnumerable<SequenceInfo> Sequences
		{
			get
			{
				return this.sequences;
			}
		}

		public bool HasAuthors
		{
			get
			{
				return this.authors.Count > 0;
			}
		}

		public bool HasGenres
		{
			get
			{
				return this.genres.Count > 0;
			}
		}

		public bool HasSequences
		{
			get
			{
				return this.sequences.Count > 0;
			}
		}

		/// <summary>
		/// Once composed, the view model reads the book's authors, genres and series from the
		/// library, and its cover through the image loader.
		/// </summary>
		public void OnImportsSatisfied()
		{
			int bookId = this.BookId;
			using (DbManager db = this.connectionProvider.CreateDbManager(this.connectionProvider.ConnectionString))
			{
				// ToList runs each query while the DbManager is open; a deferred query would only
				// be enumerated after the using block had disposed it.
				this.authors = (from ba in db.GetTable<BookAuthor>()
				                join a in db.GetTable<Author>() on ba.AuthorId equals a.AuthorId
				                where ba.BookId == bookId
				                select a).ToList();
				// Book-genre links are matched to genres by comparing GenreId with GenreCode.
				this.genres = (from bg in db.GetTable<BookGenre>()
				               join g in db.GetTable<GenreInfo>() on bg.GenreId equals g.GenreCode
				               where bg.BookId == bookId
				               select g).ToList();
				this.sequences = BookInfoAdapter.ReadSequences(db, bookId);
			}
			// The cover is requested only after the connection is closed, at IndividualBook
			// priority. The Result of that request is stored as the cover bytes.
			this.coverpage = this.loadingService.GetBookCoverpage(LoadingPriority.IndividualBook, bookId).Result;
		}
	}
}
