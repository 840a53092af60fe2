/*
 * Root catalog model. Its Id comes from the database info provider, and it lists three fixed
 * sub-catalogs by authors, series and genres with their titles, ids, descriptions and URLs.
 */
using System.Collections.Generic;

using Fb2Library.Providers;

namespace Fb2Library.Httpd.ViewModels
{
    public class MainCatalogViewModel : AbstractCatalogViewModel
    {
        readonly IDatabaseInfoProvider infoProvider;
        readonly IList<SubCatalogViewModel> entries;

        public MainCatalogViewModel(IDatabaseInfoProvider infoProvider)
        {
            this.infoProvider = infoProvider;
            // The genre entry's id "tag:root:genres" and URL "/opds/genres" match the Id and Url
            // of GenresCatalogViewModel.
            this.entries = new List<SubCatalogViewModel>
            { 
                new SubCatalogViewModel("By Authors", "tag:root:authors", "Books sorted by Authors", "/opds/authors"),
                new SubCatalogViewModel("By Series", "tag:root:sequences", "Books sorted by Series", "/opds/series"),
                new SubCatalogViewModel("By Genres", "tag:root:genres", "Books sorted by Genres", "/opds/genres"),
            };
        }

        public override string Id
        {
            get 
            { 
                // Read from infoProvider on each access rather than stored at construction.
                return infoProvider.DatabaseId;
            }
        }

        public override string Title
        {
            get 
            { 
                return "Fb2Library Catalog";
            }
        }

        public override string Url
        {
            get 
            { 
                return "/opds";
            }
        }

        public IEnumerable<SubCatalogViewModel> Entries
        {
            get 
            { 
                return entries;
            }
        }
    }
}
