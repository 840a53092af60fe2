/*
 * Catalog entry for one genre group. The Russian name is the title, the Id and Url are built from
 * GenreGroupId, and Content states the group's book count.
 */
using BLToolkit.Data.Linq;

using Fb2Library.Providers;
using Fb2Library.Entities;

namespace Fb2Library.Httpd.ViewModels
{
    public class GenreGroupViewModel : AbstractCatalogViewModel
    {
        public string GenreGroupId { get; set; }

        public string EnName { get; set; }

        public string RuName { get; set; }

        public int Count { get; set; }

        public override string Title
        { 
            get 
            {
                return RuName;
            }
        }

        public override string Id
        { 
            get 
            {
                return "tag:root:genre:"+GenreGroupId;
            }
        } 	

		public override string Content
		{
			get 
			{
				// Count is set by whoever builds the model. GenresCatalogViewModel fills it with
				// the number of book-genre links in the group.
				return string.Format("Books in genre «{0}»", Count);
			}
		}

		public override string Url
		{
			get 
			{
				return string.Format("/opds/genres/{0}", GenreGroupId);
			}
		}
	}
}
