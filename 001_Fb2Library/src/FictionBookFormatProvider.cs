using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Xml;
using Fb2Library.ObjectModel;
using Fb2Library.Providers;
using Fb2Library.Services;
using VirtualFileSystem;

namespace Fb2Library.BookFormats
{
	/// <summary>
	/// FB2 documents: the metadata is the document's description, read by FictionBookReader; the
	/// book carries it inside itself.
	/// </summary>
	internal sealed class FictionBookFormatProvider : IBookFormatProvider
	{
		private readonly IBookMetadataService metadataService;

		public FictionBookFormatProvider(IBookMetadataService metadataService)
		{
			this.metadataService = metadataService;
		}

		public IFictionBook ReadMetadata(Stream stream)
		{
			using (var reader = new XmlTextReader(stream))
			{
				reader.XmlResolver = null;
				return metadataService.Read(reader, DefaultMimeTypes.FictionBook);
			}
		}

		public IFictionBook ReadBook(Stream stream)
		{
			return ReadMetadata(stream);
		}

		/// <summary>
		/// The reader keeps only the description, so a whole book can't be written back from it.
		/// </summary>
		public void WriteBook(IFictionBook book, Stream stream)
		{
			throw new NotSupportedException();
		}

		public bool CanWriteBook(IFictionBook book)
		{
			return false;
		}

		public bool HasEmbeddedMetadata
		{
			get { return true; }
		}
	}

	/// <summary>
	/// Reads FB2 descriptions through FictionBookReader.
	/// </summary>
	[Export(typeof(IBookMetadataService))]
	internal sealed class FictionBookMetadataService : IBookMetadataService
	{
		public IFictionBook Read(XmlTextReader reader, IMimeType mimeType)
		{
			return FictionBookReader.ReadFictionBook(reader, mimeType);
		}

		/// <summary>
		/// FictionBookReader has no writing counterpart; the description can't be written.
		/// </summary>
		public void Write(IFictionBook book, XmlWriter writer)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Gives the format provider for a book type; FB2 documents are the books whose metadata the
	/// program reads.
	/// </summary>
	[Export(typeof(IBookFormatFactory))]
	internal sealed class BookFormatFactory : IBookFormatFactory
	{
		private readonly IBookFormatProvider fictionBookProvider;

		[ImportingConstructor]
		public BookFormatFactory(IBookMetadataService metadataService)
		{
			fictionBookProvider = new FictionBookFormatProvider(metadataService);
		}

		public IBookFormatProvider GetFormatProvider(IMimeType mimeType)
		{
			return DefaultMimeTypes.Fb2.Equals(mimeType) ? fictionBookProvider : null;
		}

		public bool CanReadMetadata(IFileObject file, IMimeType mimeType)
		{
			return GetFormatProvider(mimeType) != null;
		}

		public IFictionBook ReadMetadata(IFileObject file, IMimeType mimeType)
		{
			IBookFormatProvider provider = GetFormatProvider(mimeType);
			if (provider == null)
				throw new InvalidFictionBookFormatException(mimeType == null ? null : mimeType.Name);
			using (Stream stream = file.Content.InputStream)
			{
				return provider.ReadMetadata(stream);
			}
		}

		/// <summary>
		/// The metadata of an FB2 document is the document itself.
		/// </summary>
		public IFileObject GetMetadata(IFileObject file, IMimeType mimeType)
		{
			return GetFormatProvider(mimeType) != null ? file : null;
		}
	}
}
