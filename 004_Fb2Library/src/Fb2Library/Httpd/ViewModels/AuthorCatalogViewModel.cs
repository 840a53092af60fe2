/*
 * Describes one author's catalog feed. Its id and URL are built from the author id, and it exposes
 * one page of book entries plus whether more pages follow.
 */
using System;
using System.Collections.Generic;
using Fb2Library.Config;
using Fb2Library.Httpd.Config;
using Fb2Library.Providers;
using Fb2Library.Services;
using BLToolkit.Data;
using System.Xml;

namespace Fb2Library.Httpd.ViewModels
{
	public partial class AuthorCatalogViewModel : AbstractCatalogViewModel
	{
		private readonly int authorId;
		private readonly int pageNo;
		private readonly bool hasMoreItems;
		private readonly List<BookViewModel> entries;

		/// <summary>
		/// Opens the first page, 0, by chaining to the constructor that takes a page number.
		/// </summary>
		public AuthorCatalogViewModel(IConnectionProvider provider, IMimeDatabase mimeDatabase, IDownloadManager downloadManager, IConfigManager manager, int authorId)
			: this(provider, mimeDatabase, downloadManager, manager, authorId, 0)
		{
		}

		public override string Title
		{
			get
			{
				return null;
			}
		}

		public override string Id
		{
			get
			{
				// For author 42 this gives "tag:root:author:42", which matches the URL
				// "/opds/author/42".
				return "tag:root:author:" + authorId;
			}
		}

		public override string Updated
		{
			get 
			{
				return XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc);
			}
		}

		public override string Url
		{
			get { return "/opds/author/" + authorId; }
		}

		public bool HasMoreItems
		{
			get { return hasMoreItems; }
		}

		public int PageNo
		{
			get { return pageNo; }
		}

		public IEnumerable<BookViewModel> Entries
		{
			get
			{
				return entries;
			}
		}
	}
}
