/*
 * Describes one genre's catalog page. Its Id and Url are built from genreId. Entries, PageNo and
 * HasMoreItems come from readonly fields, which can only be set by constructors.
 */
using System.Collections.Generic;
using System.Xml;

using Fb2Library.Config;
using Fb2Library.Entities;
using Fb2Library.Providers;
using Fb2Library.Services;

namespace Fb2Library.Httpd.ViewModels
{
	public partial class GenreCatalogViewModel : AbstractCatalogViewModel
	{
		private readonly string genreId;
		private readonly int pageNo;
        private readonly bool hasMoreItems;

		private readonly List<BookViewModel> entries;

		/// <summary>
		/// Opens at page 0 by chaining to the overload that also takes a page number.
		/// </summary>
		public GenreCatalogViewModel(IConnectionProvider provider, IMimeDatabase mimeDatabase, IDownloadManager downloadManager, IConfigManager manager, string genreId)
			: this(provider, mimeDatabase, downloadManager, manager, genreId, 0)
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
				// Example: genreId "sf" gives "tag:root:genre:sf". GenreViewModel builds the same
				// Id for that genre.
				return "tag:root:genre:" + genreId;
			}
		}   
		public override string Updated
		{ 
			get 
			{
				// Computed from the current UTC time on every read, so two reads can return
				// different values.
				return XmlConvert.ToString(System.DateTime.UtcNow, XmlDateTimeSerializationMode.Utc);
			}
		} 	

		public override string Url
		{
			get 
			{
				return "/opds/genre/" + genreId;
			}
		}

		public bool HasMoreItems
		{
			get 
			{
				return hasMoreItems;
			}
		}

		public int PageNo
		{
			get 
			{
				return pageNo;
			}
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
