/*
 * Catalog entry whose Id, Title, Url and Content are returned exactly as passed to the
 * constructor, which stores the four strings without checking them.
 */
namespace Fb2Library.Httpd.ViewModels
{
    public class SubCatalogViewModel : AbstractCatalogViewModel
    {
        private readonly string title;

        private readonly string id;

        private readonly string content;

        private readonly string uri;

        /// <summary>
        /// The argument order is title, id, content, uri, so callers must not follow the order of
        /// the properties.
        /// </summary>
        public SubCatalogViewModel(string title, string id, string content, string uri)
        {
            this.title = title;
            this.id = id;
            this.content = content;
            this.uri = uri;
        }

        public override string Id
        {
            get
            {
                return id;
            }
        }

        public override string Title
        {
            get
            {
                return title;
            }
        }

        public override string Url
        {
            get
            {
                return uri;
            }
        }

        public override string Content
        {
            get
            {
                return content;
            }
        }
    }
}
