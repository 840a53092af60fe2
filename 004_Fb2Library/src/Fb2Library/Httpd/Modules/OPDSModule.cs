/*
 * Serves an OPDS catalog under the "/opds" path prefix. The constructor registers GET routes. Each
 * route builds a view model from the injected services and renders one of three views: "Index" for
 * the root, "List" for navigation lists, and "Books" for book entries. An After hook marks every
 * response from this module as Atom XML.
 */
using System;
using Fb2Library.Config;
using Fb2Library.Httpd.ViewModels;
using Fb2Library.Providers;
using Fb2Library.Services;
using Nancy;

namespace Fb2Library.Httpd.Modules
{
    [ExportNancyModule(typeof(OPDSModule))]
    public class OPDSModule : NancyModule
    {
        /// <summary>
        /// The same instance serves every request to the root route, while every other route builds
        /// a fresh view model per request.
        /// </summary>
        private readonly MainCatalogViewModel mainCatalog;

        public OPDSModule(IDatabaseInfoProvider infoProvider, 
            IConnectionProvider provider,
            IMimeDatabase mimeDatabase,
            IDownloadManager downloadManager,
            IConfigManager configManager) : base("/opds")
        {
            // The After pipeline runs once the route handler has produced a response, so this
            // content type replaces whatever the view engine set.
            Action<NancyContext> modifier = ctx => ctx.Response.ContentType = "application/atom+xml; charset=utf-8";

            mainCatalog = new MainCatalogViewModel(infoProvider);

            After += modifier;

            Get["/"] = x => View["Index", mainCatalog];

            Get["/authors"] = x =>
            {
                var catalog = new AuthorsCatalogViewModel(provider, configManager);
                return View["List", catalog];
            };

            // The {startWith} segment is passed through unchanged as the prefix that narrows the
            // author list.
            Get["/authors/{startWith}"] = x =>
            {
                var catalog = new AuthorsCatalogViewModel(provider, configManager, x.startWith);

                return View["List", catalog];
            };

            // The regex allows only 1 to 10 digits, so "/author/abc" and an 11-digit id fall
            // through to no route instead of reaching the view model.
            Get["/author/(?<authorId>[\\d]{1,10})"] = x =>
            {
                var catalog = new AuthorCatalogViewModel(provider, mimeDatabase, downloadManager, configManager, x.authorId);

                return View["Books", catalog];
            };

            // This is the paged form of the author route; the page capture carries the same 1 to
            // 10 digit limit.
            Get["/author/(?<authorId>[\\d]{1,10})/(?<page>[\\d]{1,10})"] = x =>
            {
                var catalog = new AuthorCatalogViewModel(provider, mimeDatabase, downloadManager, configManager, x.authorId, x.page);

                return View["Books", catalog];
            };

            Get["/genres"] = x =>
            {
                var catalog = new GenresCatalogViewModel(provider);

                return View["List", catalog];
            };

            // Under "/genres" a genre renders as a navigation List, whereas the singular "/genre"
            // route below lists its books.
            Get["/genres/{genre}"] = x =>
            {
                var catalog = new GenreGroupCatalogViewModel(provider, x.genre);

                return View["List", catalog];
            };
            
            Get["/genre/{genre}"] = x =>
            {
                var catalog = new GenreCatalogViewModel(provider, mimeDatabase, downloadManager, configManager, x.genre);

                return View["Books", catalog];
            };

            Get["/genre/{genre}/(?<page>[\\d]{1,10})"] = x =>
            {
                var catalog = new GenreCatalogViewModel(provider, mimeDatabase, downloadManager, configManager, x.genre, x.page);

                return View["Books", catalog];
            };

            Get["/series"] = x =>
            {
                var catalog = new SeriesCatalogViewModel(provider, configManager);
                
                return View["List", catalog];
            };

            Get["/series/{startWith}"] = x =>
            {
                var catalog = new SeriesCatalogViewModel(provider, configManager, x.startWith);

                return View["List", catalog];
            };

            // The singular "serie" path shows one sequence's books, unlike the "series" navigation
            // routes above.
            Get["/serie/(?<sequenceId>[\\d]{1,10})"] = x =>
            {
                var catalog = new BookSerieCatalogViewModel(provider, mimeDatabase, downloadManager, configManager, x.sequenceId);

                return View["Books", catalog];
            };
            
            Get["/serie/(?<sequenceId>[\\d]{1,10})/(?<page>[\\d]{1,10})"] = x =>
            {
                var catalog = new BookSerieCatalogViewModel(provider, mimeDatabase, downloadManager, configManager, x.sequenceId, x.page);

                return View["Books", catalog];
            };
        }
    }
}
