/*
 * Writes a book's metadata as XML and reads it back for a given MIME type.
 */
using System.Xml;
using Fb2Library.ObjectModel;
using Fb2Library.Services;

namespace Fb2Library.Providers
{
	public interface IBookMetadataService
	{
		void Write(IFictionBook book, XmlWriter writer);

		IFictionBook Read(XmlTextReader reader, IMimeType mimeType);
	}
}
