using System.Xml;

namespace Fb2Library.Xsl
{
	/// <summary>
	/// Resolves the addresses the reader's stylesheet names (its imports and documents) as files and URLs.
	/// </summary>
	internal sealed class MarkedTextUriResolver : XmlUrlResolver
	{
	}
}
