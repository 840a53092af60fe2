/*
 * Loads one page of an author's books for the catalogue, keeping the page number for the view.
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
	public partial class AuthorCatalogViewModel
	{
		/// <summary>
		/// The author's books, MaxItemsPerQuery a page.
		/// </summary>
		public AuthorCatalogViewModel(IConnectionProvider provider, IMimeDatabase mimeDatabase, IDownloadManager downloadManager, IConfigManager manager, int authorId, int pageNo)
		{
			this.authorId = authorId;
			this.pageNo = pageNo;
			int pageSize = manager.GetConfigSection<HttpdModuleConfigSection>("HttpdModule").Catalog.MaxItemsPerQuery;
			using (var db = provider.CreateDbManager(provider.ConnectionString))
			{
				// The query is only composed here, not run. LoadPage folds it into its own query
				// as the id filter, so the whole page is read in one query while db is still open.
				var bookIds = from ba in db.GetTable<BookAuthor>()
				              where ba.AuthorId == authorId
				              select ba.BookId;
				entries = BookQuery.LoadPage(db, bookIds, mimeDatabase, pageNo, pageSize, out hasMoreItems);
			}
		}
	}
}
