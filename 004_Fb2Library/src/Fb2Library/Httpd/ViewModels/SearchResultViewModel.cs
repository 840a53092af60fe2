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
        /// Lazy sequence: the first item is the total hit count, then the BookId of each top hit,
        /// at most maxItems. It yields nothing at all when no index exists, so callers must handle
        /// an empty sequence before reading the count.
        /// </summary>
        private static IEnumerable<Int32> Search(ILibraryDataStore dataStore, Query query, int maxItems)
        {
            if (!IndexReader.IndexExists(dataStore.FullTextCatalog))
                yield break;

            IndexSearcher searcher = new IndexSearcher(dataStore.FullTextCatalog, true);
            // The finally closes the searcher once enumeration ends or the enumerator is disposed;
            // a caller that stops early must still dispose.
            try {

                TopDocs docs = searcher.Search(query, maxItems);
                int totalCount = docs.totalHits;

                yield return totalCount;

                foreach(String value in docs.scoreDocs.Select(scored =>  searcher.Doc(scored.doc).Get("BookId"))) {
                    // BookId is stored as a string field; a missing or non-numeric value throws
                    // here.
                    var id = Convert.ToInt32(value);
                    yield return id;
                }
            }
            finally {
                searcher.Close();
            }
        }

        public override string Title { get { return "Search results"; } }
        public override string Id { get { return "tag:search:" + HttpUtility.UrlEncode(queryString); } }
        public override string Updated { get { return XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc);  } }

        
        public override string Url {
            get {
                if (pageNo <= 0)
                    return String.Format("/search?query={0}", HttpUtility.UrlEncode(queryString));
                else
                    return String.Format("/search?query={0}&amp;page={1}", HttpUtility.UrlEncode(queryString), pageNo);
            }
        }

        public string PrevPageUrl {
            get {
                // Page 1 steps back to the bare URL, matching Url for page 0.
                if (pageNo == 1)
                    return String.Format("/search?query={0}", HttpUtility.UrlEncode(queryString));

                if (pageNo > 0)
                    return String.Format("/search?query={0}&amp;page={1}", HttpUtility.UrlEncode(queryString), pageNo - 1);
                
                else return null;
            }
        }


        /// <summary>
        /// Built for any page; HasMoreItems decides whether it should be shown.
        /// </summary>
        public string NextPageUrl { get { return String.Format("/search?query={0}&amp;page={1}", HttpUtility.UrlEncode(queryString), pageNo + 1); } }

        public bool HasMoreItems { get { return hasMoreItems; } }
        public int PageNo { get { return pageNo; } }
        public int PageSize { get { return pageSize; } }

        public int TotalCount { get {  return totalCount; } }
        /// <summary>
        /// Escaped for embedding in XML; Id and the URLs use URL encoding instead.
        /// </summary>
        public String QueryString { get { return SecurityElement.Escape(queryString); } }
        public IEnumerable<BookViewModel> Entries { get { return entries; } }
    }
}
