/*
 * Builds the top-level genre catalog with one entry per genre group and that group's book count.
 * The data comes from one database query run in the constructor and is copied into a list before
 * the context is disposed.
 */
using System.Collections.Generic;
using System.Linq;
using BLToolkit.Data.Linq;

using Fb2Library.Providers;
using Fb2Library.Entities;

namespace Fb2Library.Httpd.ViewModels
{
    public class GenresCatalogViewModel: AbstractCatalogViewModel
	{
        private readonly List<GenreGroupViewModel> entries;

        public GenresCatalogViewModel(IConnectionProvider provider)
		{
            using (var context = provider.CreateDbManager(provider.ConnectionString))
            {
                var genreGroups = context.GetTable<GenreGroup>();
                var bookGenres = context.GetTable<BookGenre>();
                var genres = context.GetTable<GenreInfo>();
                // Joins each book-genre link to its genre and counts the links per genre group. A
                // book listed under two genres of the same group adds 2 to that group. The GenreId
                // field holds the group id.
                var counted = from x in bookGenres join y in genres on x.GenreId equals y.Name
                              group y by y.GroupId into gr
                              select new { GenreId = gr.Key, BookCount = gr.Count() };

                // The left join keeps groups that have no books.
                var models = from g in genreGroups
                             join c in counted on g.Id equals c.GenreId into j
                             from c in j.DefaultIfEmpty()
                             select new GenreGroupViewModel
                             {
                                 // TrimEnd removes trailing whitespace so that Id and Url built
                                 // from GenreGroupId carry none. The join above still compares the
                                 // untrimmed g.Id.
                                 GenreGroupId = g.Id.TrimEnd(),
                                 EnName = g.EnName,
                                 RuName = g.RuName,
                                 Count = c.BookCount
                             };
                // Runs the query while the context is open and keeps the rows as
                // GenreGroupViewModel objects.
                entries = models.ToList();
            }
		}
        public override string Id
		{ 
			get 
			{
				return "tag:root:genres";
			}
		} 	
		public override string Title
		{ 
			get 
			{
				return "Books by genres";
			}
		}

		public override string Url
		{
			get 
			{
				return "/opds/genres";
			}
		}

        public IEnumerable<AbstractCatalogViewModel> Entries
		{
			get 
			{
				return entries;
			}
		}
	}
}
