using Fb2Library.Providers;
using Fb2Library.Services;
using Fb2Library.Storage;
using System.ComponentModel.Composition;

namespace Fb2Library
{
    /// <summary>
    /// Base of the program's own book stores (files beside the library, files where they were
    /// imported from, books inside the database). The public storage calls and their transaction
    /// handling are AbstractStorage's; the metadata and book-info services that OpenBook needs come
    /// from the container instead of the constructor.
    /// </summary>
    internal abstract class BookStorageBase : AbstractStorage
    {
        protected BookStorageBase(IConnectionProvider connectionProvider, IMimeDatabase mimeDatabase, IBookFormatFactory formatFactory)
            : base(connectionProvider, mimeDatabase, formatFactory, null, null)
        {
        }

        [Import(typeof(IBookMetadataService), AllowDefault = true)]
        protected IBookMetadataService BookMetadataService
        {
            set { bookMetadataService = value; }
        }

        [Import(typeof(IBookInfoService), AllowDefault = true)]
        protected IBookInfoService BookInfoService
        {
            set { bookInfoService = value; }
        }
    }
}
