/*
 * Reads and writes import sources, their records and their import tasks as XML, working through
 * the shared XML serializer base. During reading, FinalizeImportEntry stores each record that
 * carries an id in _idToEntryMap, and BuildImportEntry later resolves an override entry back to
 * one of those records. It looks the record up by id first, or else by original file name, using
 * _fileNameToEntryMap. The writer stores the runtime identity hash of each record as its id, and
 * the same hash as the source id of each task, so a document written by this class links its tasks
 * to its records by those numbers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using Fb2Library.Import;
using Fb2Library.Properties;

internal sealed class ImportEntrySerializer : ImportXmlSerializerBase<FileSystemImportSource, DirectorySearchOptions, ImportRecord, NamedUriSetting, ImportTask, OverrideEntry>
{
    /// <summary>
    /// Stays null until ReadImportEntries has finished a read in which no record carried an id;
    /// until then the name lookup in BuildImportEntry returns null.
    /// </summary>
    private EntryByNameCollection _fileNameToEntryMap;
    /// <summary>
    /// Filled by FinalizeImportEntry and consulted by BuildImportEntry when an override entry has a
    /// source id.
    /// </summary>
    private readonly Dictionary<int, ImportRecord> _idToEntryMap = new Dictionary<int, ImportRecord>();

    #region Methods

    public override string XmlRootElementName
    {
        get { return XmlConstants.ElementImportSourceCollection; }
    }

    #region Import

    protected override bool IsTargetElement(string name)
    {
        return (name == XmlConstants.ElementImportSource
            || name == XmlConstants.ElementImportSourceCollection);
    }

    public override IEnumerable<ImportEntry> ReadImportEntries(XmlReader reader)
    {
        IEnumerable<ImportEntry> entries = base.ReadImportEntries(reader);
        // The name map is only a fallback for documents without ids, so it is not built once any
        // id has been recorded.
        if (_idToEntryMap.Count == 0)
        {
            _fileNameToEntryMap = new EntryByNameCollection();
            foreach (ImportRecord entry in entries)
            {
                // KeyedCollection.Add throws on a duplicate key, so when two records share a
                // NameURI only the first one is kept.
                if (!_fileNameToEntryMap.Contains(entry.NameURI))
                {
                    _fileNameToEntryMap.Add(entry);
                }
            }
        }
        return entries;
    }

    #region DirectorySearchOptions

    protected override bool ReadSettingsElement(XmlReader reader, DirectorySearchOptions ret)
    {
        string s = reader.Name;
        switch (s)
        {
            case XmlConstants.ElementIncludeSubdirs:
                // An empty element such as <IncludeSubdirs/> counts as true.
                if (reader.IsEmptyElement)
                {
                    ret.IncludeSubDirs = true;
                    return true;
                }
                // Takes xs:boolean text such as "true", "false", "1" or "0"; other text throws.
                ret.IncludeSubDirs = XmlConvert.ToBoolean(reader.ReadString());
                return true;
            default:
                return false;
        }
    }

    #endregion

    #region NamedUriSetting

    protected override bool ReadImportEntryElement(XmlReader reader, NamedUriSetting ret)
    {
        switch (reader.NodeType)
        {
            case XmlNodeType.Text:
                // Only text nodes set NameURI; other node types leave the setting unchanged.
                ret.NameURI = reader.Value;
                break;
        }
        return true;
    }

    protected override void ReadImportEntryAttributes(XmlReader reader, NamedUriSetting ret)
    {
        string sId = reader.GetAttribute(XmlConstants.AttributeId);
        // A missing or empty id leaves Id unset, so FinalizeImportEntry does not register the
        // record; non-numeric text makes XmlConvert.ToInt32 throw.
        if (!string.IsNullOrEmpty(sId))
        {
            ret.Id = XmlConvert.ToInt32(sId);
        }
    }
    #endregion

    #region OverrideEntry

    protected override bool ReadDocumentEntryElement(XmlReader reader, OverrideEntry ret)
    {
        switch (reader.NodeType)
        {
            case XmlNodeType.Element:
                string s = reader.Name;
                switch (s)
                {
                    case XmlConstants.ElementOriginalFilename:
                        ret.OriginalFileName = reader.ReadString();
                        break;
                    case XmlConstants.ElementSourceId:
                        ret.EntryId = XmlConvert.ToInt32(reader.ReadString());
                        break;
                    case XmlConstants.ElementOverrideMetadata:
                        ret.OverrideMetadata = reader.ReadString();
                        break;
                }
                break;
        }
        return true;
    }

    /// <summary>
    /// With EntryId 42, this returns the record registered under id 42 or, if there is none, null,
    /// and it does not fall back to the file name. Without an EntryId, only the name map is used.
    /// </summary>
    protected override ImportRecord BuildImportEntry(OverrideEntry ret)
    {
        if (ret.EntryId == null)
        {
            if (_fileNameToEntryMap != null)
            {
                // OriginalFileName takes precedence, and FileName is used only when it is null.
                string fileName = ret.OriginalFileName ?? ret.FileName;
                if (!string.IsNullOrEmpty(fileName) && _fileNameToEntryMap.Contains(fileName))
                {
                    return _fileNameToEntryMap[fileName];
                }
            }
        }
        else
        {
            ImportRecord entry;
            if (_idToEntryMap.TryGetValue(ret.EntryId.Value, out entry))
                return entry;
        }
        return null;
    }

    #endregion

    #region ImportRecord

    protected override ImportRecord FinalizeImportEntry(NamedUriSetting ret, ImportRecord entry)
    {
        // A later record with the same id replaces the earlier one in the map.
        if (ret.Id != null)
            _idToEntryMap[ret.Id.Value] = entry;
        return entry;
    }

    #endregion

    #region Entry serialization

    #region FileSystemImportSource

    protected override void WriteSettings(XmlWriter writer, FileSystemImportSource entity)
    {
        base.WriteSettings(writer, entity);
        writer.WriteElementString(XmlConstants.ElementIncludeSubdirs, XmlConvert.ToString(entity.IncludeSubDirs));
    }

    #endregion

    #region ImportRecord

    protected override void WriteImportEntryAttributes(XmlWriter writer, ImportRecord entry)
    {
        // The id written here is the one ReadImportEntryAttributes parses back, and the NameURI
        // text written after it is what ReadImportEntryElement reads into NameURI.
        writer.WriteAttributeString(XmlConstants.AttributeId, System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(entry).ToString(System.Globalization.CultureInfo.InvariantCulture));
        writer.WriteString(entry.NameURI);
    }

    #endregion

    #region ImportTask

    protected override void WriteDocumentEntryAttributes(XmlWriter writer, ImportTask xmlDbImportFile)
    {
        // The source id is written only when the task has an Entry; OriginalFilename is always
        // written, so the reader can still match by name.
        if (xmlDbImportFile.Entry != null)
            writer.WriteElementString(XmlConstants.ElementSourceId, System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(xmlDbImportFile.Entry).ToString(System.Globalization.CultureInfo.InvariantCulture));
        writer.WriteElementString(XmlConstants.ElementOriginalFilename, xmlDbImportFile.NameURI);
        if (!string.IsNullOrEmpty(xmlDbImportFile.OverrideMetadata))
            writer.WriteElementString(XmlConstants.ElementOverrideMetadata, xmlDbImportFile.OverrideMetadata);
    }
    #endregion
    #endregion


    #region EntryByNameCollection

    /// <summary>
    /// Keys are NameURI values, compared with the default string equality, which is ordinal and
    /// case-sensitive.
    /// </summary>
    private sealed class EntryByNameCollection : KeyedCollection<string, ImportRecord>
    {
        protected override string GetKeyForItem(ImportRecord item)
        {
            return item.NameURI;
        }
    }

    #endregion
    #endregion
    #endregion
}
