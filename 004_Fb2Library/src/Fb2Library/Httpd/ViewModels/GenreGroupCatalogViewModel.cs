/*
 * Builds the list of genres in one group, each with its book count, from a single database query
 * run in the constructor. The results are then exposed as catalog entries under an Id and Url
 * built from the group id.
 */
using System.Collections.Generic;
using System.Linq;
using BLToolkit.Data.Linq;

using Fb2Library.Providers;
using Fb2Library.Entities;

namespace Fb2Library.Httpd.ViewModels
{
    public class GenreGroupCatalogViewModel : AbstractCatalogViewModel
	{
		private readonly string groupId;

        private readonly List<GenreViewModel> entries;

        /// <summary>
        /// The genres of one group, each with its number of books.
        /// </summary>
        public GenreGroupCatalogViewModel(IConnectionProvider provider, string groupId)
        {
            this.groupId = groupId;
            using (var context = provider.CreateDbManager(provider.ConnectionString))
            {
                // Only composes a query that counts BookGenre rows per GenreId. Nothing runs until
                // ToList below, where this query becomes part of the join.
                var counted = from x in context.GetTable<BookGenre>()
                              group x by x.GenreId into gr
                              select new { GenreId = gr.Key, BookCount = gr.Count() };
                // The group join followed by DefaultIfEmpty is a left join. It keeps genres in the
                // requested group even when they have no book rows, and the where clause filters
                // them to that group.
                var models = from g in context.GetTable<GenreInfo>()
                             join c in counted on g.Name equals c.GenreId into j
                             from c in j.DefaultIfEmpty()
                             where g.GroupId == groupId
                             select new GenreViewModel
                             {
                                 GenreId = g.Name,
                                 GroupId = g.GroupId,
                                 EnDescription = g.EnDescription,
                                 RuDescription = g.RuDescription,
                                 Count = c.BookCount
                             };
                // ToList runs the query while the context is still open. A deferred query
                // enumerated after the using block disposes the context could not run.
                entries = models.ToList();
            }
        }

		public override string Id
		{ 
			get 
			{
				return "tag:root:genres:" + groupId;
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
				// Example: groupId "sf" gives "/opds/genres/sf", the same Url that
				// GenreGroupViewModel builds for that group.
				return "/opds/genres/" + groupId;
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
