using System.Collections.Generic;
using System.IO;
using System.Xml;
using Fb2Library.Import;

/// <summary>
/// Reads and writes the process log of an import: the source settings, the entries found and
/// the documents processed. Each part is read by its own pass over the log's root element, so
/// ReadContext keeps the element and reads it three times; the entries and documents read are
/// kept for the runner.
/// </summary>
internal abstract class ImportLogSerializer
{
    private IEnumerable<ImportEntry> importEntries;
    private IEnumerable<Fb2DocumentEntry> documentEntries;

    public abstract ImportSourceBase ReadSettings(XmlReader reader);

    public abstract IEnumerable<ImportEntry> ReadImportEntries(XmlReader reader);

    public abstract IEnumerable<Fb2DocumentEntry> ReadDocumentEntries(XmlReader reader);

    public abstract void WriteDocument(XmlWriter writer, ImportSourceBase settings, IEnumerable<ImportEntry> entries, IEnumerable<Fb2DocumentEntry> documents);

    public IEnumerable<ImportEntry> ImportEntries
    {
        get { return importEntries; }
    }

    public IEnumerable<Fb2DocumentEntry> DocumentEntries
    {
        get { return documentEntries; }
    }

    public virtual ImportSourceBase ReadImportSource(XmlReader reader)
    {
        return ReadSettings(reader);
    }

    /// <summary>
    /// The reader stands before the log's root element or on it.
    /// </summary>
    public ImportSourceBase ReadFrom(XmlReader reader)
    {
        reader.MoveToContent();
        return ReadContext(reader);
    }

    /// <summary>
    /// The reader stands on the log's root element; it is left after the element's end.
    /// </summary>
    public ImportSourceBase ReadContext(XmlReader reader)
    {
        string log = reader.ReadOuterXml();
        ImportSourceBase source;
        using (XmlReader settingsReader = CreateReader(log))
        {
            settingsReader.MoveToContent();
            source = ReadImportSource(settingsReader);
        }
        using (XmlReader entriesReader = CreateReader(log))
            importEntries = ReadImportEntries(entriesReader);
        using (XmlReader documentsReader = CreateReader(log))
            documentEntries = ReadDocumentEntries(documentsReader);
        return source;
    }

    private static XmlReader CreateReader(string log)
    {
        return XmlReader.Create(new StringReader(log), new XmlReaderSettings { XmlResolver = null });
    }
}
