/*
 * Serves the OpenSearch description document and a search endpoint that renders results as an Atom
 * feed. A search is refused with 400 unless it has a non-empty "query" parameter and, if present,
 * a "page" parameter that parses as an integer. The checked terms and page then go, with the
 * injected services, into the result view model.
 */
using System;
using System.ComponentModel.Composition;
using Fb2Library.Config;
using Fb2Library.Httpd.ViewModels;
using Fb2Library.Providers;
using Fb2Library.Services;
using Nancy;
using Nancy.Extensions;

namespace Fb2Library.Httpd.Modules
{
	[ExportNancyModule(typeof(SearchModule))]
	public class SearchModule : NancyModule
	{
		public SearchModule(IConnectionProvider provider, IMimeDatabase mimeDatabase, IDownloadManager downloadManager, ILibraryDataStore dataStore, IConfigManager configManager)
			: base("/")
		{
			Get["/opensearch.xml"] = x => View["OpenSearch"].WithContentType("application/opensearchdescription+xml");
			Get["/search"] = x =>
			                 {
			                 	// If Request.Query is not a DynamicDictionary, the cast yields
			                 	// null and the request is refused instead of failing when indexed
			                 	// below.
			                 	var query = Request.Query as DynamicDictionary;
			                 	if(query == null)
			                 	{
			                 		return HttpStatusCode.BadRequest;
			                 	}

			                 	string terms = query["query"];
			                 	if(string.IsNullOrEmpty(terms))
			                 	{
			                 		return HttpStatusCode.BadRequest;
			                 	}

			                 	// An absent or empty page means the first page, 0. For example,
			                 	// "page=2" gives 2 and "page=abc" gives 400.
			                 	var pageNo = 0;
								string page = query["page"];
								if (!string.IsNullOrEmpty(page) && !Int32.TryParse(page, out pageNo))
								{
									return HttpStatusCode.BadRequest;
								}

								return View["SearchResult", new SearchResultViewModel(provider, mimeDatabase, downloadManager, dataStore, configManager, terms, pageNo)].WithContentType("application/atom+xml; charset=utf-8");
			                 };
		}
	}
}
