using System.Xml;

/// <summary>
/// Resolves the addresses a stylesheet names (its imports and documents) as files and URLs.
/// </summary>
internal sealed class fk : XmlUrlResolver
{
}
