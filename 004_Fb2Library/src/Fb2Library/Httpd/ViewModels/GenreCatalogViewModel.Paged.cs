/*
 * Loads one page of a genre's books for the catalogue, the same way as the author page but
 * filtered through BookGenre.
 */
using System.Linq;
using BLToolkit.Data.Linq;
using Fb2Library.Config;
using Fb2Library.Entities;
using Fb2Library.Httpd.Config;
using Fb2Library.Providers;
using Fb2Library.Services;

namespace Fb2Library.Httpd.ViewModels
{
	public partial class GenreCatalogViewModel
	{
		/// <summary>
		/// The genre's books, MaxItemsPerQuery a page.
		/// </summary>
		public GenreCatalogViewModel(IConnectionProvider provider, IMimeDatabase mimeDatabase, IDownloadManager downloadManager, IConfigManager manager, string genreId, int pageNo)
		{
			this.genreId = genreId;
			this.pageNo = pageNo;
			int pageSize = manager.GetConfigSection<HttpdModuleConfigSection>("HttpdModule").Catalog.MaxItemsPerQuery;
			using (var db = provider.CreateDbManager(provider.ConnectionString))
			{
				// The query is not run here. It goes to LoadPage as a filter and runs there as
				// part of the page query, inside this using block.
				var bookIds = from bg in db.GetTable<BookGenre>()
				              where bg.GenreId == genreId
				              select bg.BookId;
				entries = BookQuery.LoadPage(db, bookIds, mimeDatabase, pageNo, pageSize, out hasMoreItems);
			}
		}
	}
}
