using System.Collections.Generic;
using BLToolkit.Data.Linq;

using Fb2Library.Providers;
using Fb2Library.Entities;

namespace Fb2Library.Httpd.ViewModels
{
    /// <summary>
    /// Books of one genre group, listed as genre entries.
    /// </summary>
    public class GenreGroupCatalogViewModel : AbstractCatalogViewModel
	{
		private readonly string groupId;

        private readonly List<GenreViewModel> entries;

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
				// Same path as GenreGroupViewModel.Url, so a group entry opens this catalogue.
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
