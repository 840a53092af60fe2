/*
 * Builds one page of the books in a single series for the catalog. The constructor does all the
 * work at once: it reads the page size from configuration, queries the ids of books linked to the
 * series, and loads that page through BookQuery.LoadPage inside one database session. After
 * construction the object only exposes the loaded entries and paging state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Providers;
using Fb2Library.Services;
using Fb2Library.Entities;
using Nancy.Extensions;
using Fb2Library.Config;
using System.Xml;

namespace Fb2Library.Httpd.ViewModels
{
    public class BookSerieCatalogViewModel : AbstractCatalogViewModel
    {
        private readonly int sequenceId;
        private readonly int pageNo; 
        private readonly bool hasMoreItems;
        private readonly List<BookViewModel> entries;

        /// <summary>
        /// Opens the first page, page 0.
        /// </summary>
        public BookSerieCatalogViewModel(IConnectionProvider provider, IMimeDatabase mimeDatabase, IDownloadManager downloadManager, IConfigManager manager, int sequenceId)
            : this(provider, mimeDatabase, downloadManager, manager, sequenceId, 0)
        {

        }

        /// <summary>
        /// The series' books, MaxItemsPerQuery a page.
        /// </summary>
        public BookSerieCatalogViewModel(IConnectionProvider provider, IMimeDatabase mimeDatabase, IDownloadManager downloadManager, IConfigManager manager, int sequenceId, int pageNo)
        {
            this.sequenceId = sequenceId;
            this.pageNo = pageNo;
            // The page size comes from the Catalog settings of the "HttpdModule" configuration
            // section.
            int pageSize = manager.GetConfigSection<Fb2Library.Httpd.Config.HttpdModuleConfigSection>("HttpdModule").Catalog.MaxItemsPerQuery;
            // The DbManager is disposed when this block ends, so the entries and hasMoreItems must
            // be fully set by LoadPage before it returns.
            using (DbManager db = provider.CreateDbManager(provider.ConnectionString))
            {
                // This is a deferred query over BookSequence rows that selects the book ids of
                // this series. It runs inside LoadPage against the open db.
                var bookIds = from bs in db.GetTable<BookSequence>()
                              where bs.SequenceId == sequenceId
                              select bs.BookId;
                entries = BookQuery.LoadPage(db, bookIds, mimeDatabase, pageNo, pageSize, out hasMoreItems);
            }
        }

        /// <summary>
        /// The series entry has no title of its own.
        /// </summary>
        public override string Title {   get { return null; } }
        public override string Id { get { return "tag:root:serie:" + sequenceId; }  }
        /// <summary>
        /// Gives the time of each read, in UTC and in XML dateTime format, not a stored change
        /// time.
        /// </summary>
        public override string Updated { get { return XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc); } }
        public override string Url { get { return "/opds/serie/" + sequenceId; } }
        public bool HasMoreItems { get { return hasMoreItems; } }
        public int PageNo { get { return pageNo; } }
        public IEnumerable<BookViewModel> Entries { get { return entries; } }
    }
}
