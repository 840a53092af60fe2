/*
 * Runs a full-text search against the library's Lucene index and builds one page of matching
 * books. The constructor reads the indexed field names, parses the query across all of them, and
 * asks Search for the top hits up to the end of the requested page. It then drops the hits of
 * earlier pages and loads the rest as book entries from the database. The URL properties rebuild
 * search links with the XML-escaped "&amp;" separator, for embedding in a feed.
 */
using System;
using System.Collections.Generic;
using Nancy.Helpers;
using System.Linq;
using Fb2Library.Services;
using Lucene.Net.Documents;
using Lucene.Net.Search;
using Lucene.Net.Index;
using System.Xml;
using System.Security;
using BLToolkit.Data;
using Fb2Library.Config;
using Fb2Library.Httpd.Config;
using Fb2Library.Providers;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Util;

namespace Fb2Library.Httpd.ViewModels
{
    public class SearchResultViewModel : AbstractCatalogViewModel
    {
        private readonly string queryString;
        private readonly int pageNo;
        private readonly int totalCount;
        private readonly int pageSize;

        private readonly bool hasMoreItems;
        private readonly List<BookViewModel> entries;

        /// <summary>
        /// This is a lazy iterator. The first value it yields is the total hit count, and then come
        /// the BookId fields of at most maxItems hits, in score order. If there is no index, it
        /// yields nothing at all.
        /// </summary>
        private static IEnumerable<Int32> Search(ILibraryDataStore dataStore, Query query, int maxItems)
        {
            if (!DirectoryReader.IndexExists(dataStore.FullTextCatalog))
                yield break;

            IndexReader reader = DirectoryReader.Open(dataStore.FullTextCatalog);
            IndexSearcher searcher = new IndexSearcher(reader);
            // The finally closes the reader once enumeration ends or the enumerator is disposed;
            // a caller that stops early must still dispose.
            try {

                TopDocs docs = searcher.Search(query, maxItems);
                int totalCount = docs.TotalHits;

                yield return totalCount;

                foreach(String value in docs.ScoreDocs.Select(scored =>  searcher.Doc(scored.Doc).Get("BookId"))) {
                    var id = Convert.ToInt32(value);
                    yield return id;
                }
            }
            finally {
                reader.Dispose();
            }
        }

        /// <summary>
        /// Page pageNo (from 0) of the books whose index entries match the terms in any indexed
        /// field, in hit order, MaxItemsPerQuery a page.
        /// </summary>
        public SearchResultViewModel(IConnectionProvider provider, IMimeDatabase mimeDatabase, IDownloadManager downloadManager, ILibraryDataStore dataStore, IConfigManager configManager, string queryString, int pageNo)
        {
            this.queryString = queryString;
            this.pageNo = pageNo;
            this.pageSize = configManager.GetConfigSection<HttpdModuleConfigSection>("HttpdModule").Catalog.MaxItemsPerQuery;
            this.entries = new List<BookViewModel>();
            // With no index, the page stays empty and totalCount stays 0, so hasMoreItems is
            // false.
            if (!DirectoryReader.IndexExists(dataStore.FullTextCatalog))
                return;

            string[] fields;
            // Field names are read from the index so the query matches terms in any indexed field.
            // This reader is closed before Search opens its own.
            using (IndexReader reader = DirectoryReader.Open(dataStore.FullTextCatalog))
                fields = MultiFields.GetIndexedFields(reader).ToArray();
            // A query string the classic parser cannot parse throws here, out of the constructor.
            Query query = new MultiFieldQueryParser(LuceneVersion.LUCENE_48, fields, new StandardAnalyzer(LuceneVersion.LUCENE_48)).Parse(queryString);

            // ToList runs the iterator to its end, so its finally closes the reader. The search
            // fetches every hit up to the end of this page. For example, with a page size of 20
            // and pageNo 2 it fetches 60 hits, and the list holds 61 values because the count
            // comes first.
            List<int> hits = Search(dataStore, query, (pageNo + 1) * pageSize).ToList();
            this.totalCount = hits[0];
            // Continuing the example, a total of 75 is more than 60, so there is another page.
            this.hasMoreItems = totalCount > (pageNo + 1) * pageSize;
            // This skips the count and the earlier pages' hits. In the example, 1 + 40 values are
            // skipped, leaving hits 41 to 60. On the last page fewer than pageSize ids can remain.
            List<int> ids = hits.Skip(1 + pageNo * pageSize).ToList();
            using (DbManager db = provider.CreateDbManager(provider.ConnectionString))
            {
                this.entries = BookQuery.Load(db, ids, mimeDatabase);
            }
        }

        public override string Title { get { return "Search results"; } }
        public override string Id { get { return "tag:search:" + HttpUtility.UrlEncode(queryString); } }
        public override string Updated { get { return XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc);  } }

        
        public override string Url {
            get {
                // Page 0, or a negative page, gives the plain URL without a page parameter.
                if (pageNo <= 0)
                    return String.Format("/search?query={0}", HttpUtility.UrlEncode(queryString));
                else
                    return String.Format("/search?query={0}&amp;page={1}", HttpUtility.UrlEncode(queryString), pageNo);
            }
        }

        public string PrevPageUrl {
            get {
                // Going back to page 0 uses the plain URL without a page parameter, matching Url.
                if (pageNo == 1)
                    return String.Format("/search?query={0}", HttpUtility.UrlEncode(queryString));

                if (pageNo > 0)
                    return String.Format("/search?query={0}&amp;page={1}", HttpUtility.UrlEncode(queryString), pageNo - 1);
                
                else return null;
            }
        }


        /// <summary>
        /// This link is always built. Callers use HasMoreItems to decide whether a next page
        /// exists.
        /// </summary>
        public string NextPageUrl { get { return String.Format("/search?query={0}&amp;page={1}", HttpUtility.UrlEncode(queryString), pageNo + 1); } }

        public bool HasMoreItems { get { return hasMoreItems; } }
        public int PageNo { get { return pageNo; } }
        public int PageSize { get { return pageSize; } }

        public int TotalCount { get {  return totalCount; } }
        /// <summary>
        /// The query is escaped for XML text here, while Id and the URLs URL-encode it instead.
        /// </summary>
        public String QueryString { get { return SecurityElement.Escape(queryString); } }
        public IEnumerable<BookViewModel> Entries { get { return entries; } }
    }
}
