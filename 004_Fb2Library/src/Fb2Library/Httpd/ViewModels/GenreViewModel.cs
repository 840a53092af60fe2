/*
 * Catalog entry for one genre. The Russian description is the title, the Id and Url are built from
 * GenreId, and Content states its book count.
 */
using BLToolkit.Data.Linq;

using Fb2Library.Providers;
using Fb2Library.Entities;

namespace Fb2Library.Httpd.ViewModels
{
    public class GenreViewModel : AbstractCatalogViewModel
	{
        public string GenreId { get; set; }

        public string GroupId{ get; set; }

        public string EnDescription { get; set; }

        public string RuDescription { get; set; }

        public int Count { get; set; }

        public override string Title
        { 
            get 
            {
                return RuDescription;
            }
        }

        public override string Id
        { 
            get 
            {
                return "tag:root:genre:"+GenreId;
            }
        } 	

		public override string Content
		{
			get 
			{
				return string.Format("Books in genre «{0}»", Count);
			}
		}

		public override string Url
		{
			get 
			{
				// Example: GenreId "sf" gives "/opds/genre/sf", which matches the Url that
				// GenreCatalogViewModel builds for the same genre id.
				return string.Format("/opds/genre/{0}", GenreId);
			}
		}
	}
}
