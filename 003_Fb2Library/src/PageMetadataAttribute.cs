using System;
using System.ComponentModel;
using System.ComponentModel.Composition;

namespace Fb2Library
{
    /// <summary>
    /// Metadata of a page exported as <see cref="System.Windows.Controls.Page"/>; the page itself
    /// carries its own Export attribute. MainWindow reads it through <see cref="IPageMetadataView"/>.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class PageMetadataAttribute : Attribute
    {
        private readonly string pageUri;

        public PageMetadataAttribute([Localizable(false)] string pageUri)
        {
            this.pageUri = pageUri;
        }

        public string PageUri
        {
            get { return pageUri; }
        }

        public bool ShowOnStartup { get; set; }

        public int Position { get; set; }

        public int MaxOccurs { get; set; }

        public bool IsClosable { get; set; }

        public string Color { get; set; }

        public string PageTitle { get; set; }
    }
}
