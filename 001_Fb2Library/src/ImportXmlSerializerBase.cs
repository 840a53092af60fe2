/*
 * Reads and writes an import log as XML for one family of settings, import entries and document
 * entries. Subclasses supply the root element name, root recognition and entry construction, and
 * can extend parsing through the virtual hooks at the end. WriteDocument emits a root holding the
 * settings, then an entries list, then a documents list. ReadSettings, ReadImportEntries and
 * ReadDocumentEntries each parse one of those parts, filling a builder created with new() and then
 * turning it into the finished object. Where an element hook returns false, the reader throws
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Fb2Library.Import;

/// <summary>
/// Each stored type is paired with the builder used to parse it; the writers cast incoming items to
/// TSource, TEntry and TDocument, so passed collections must hold exactly those types.
/// </summary>
internal abstract class ImportXmlSerializerBase<TSource, TSourceBuilder, TEntry, TEntryBuilder, TDocument, TDocumentBuilder>
    : ImportLogSerializer
    where TSource : ImportSourceBase
    where TSourceBuilder : Builder<TSource>, new()
    where TEntry : ImportEntry
    where TEntryBuilder : ImportEntryBase<TEntry>, new()
    where TDocument : Fb2DocumentEntry
    where TDocumentBuilder : DocumentEntryBase<TDocument, TEntry>, new()
{
    /// <summary>
    /// XML root element name.
    /// </summary>
    [Localizable( false )]
    public abstract string XmlRootElementName
    {
        get;
    }
    /// <summary>
    /// Used both to locate the root while reading and to recognise the end tag that closes the
    /// settings.
    /// </summary>
    protected abstract bool IsTargetElement( string rootElementName );
    /// <summary>
    /// Supplies the TEntry that the document builder's BuildEntry receives when a document element
    /// finishes.
    /// </summary>
    protected abstract TEntry BuildImportEntry( TDocumentBuilder parsedEntry );

    /// <summary>
    /// Advances until the first element accepted as root; returns false once the input is exhausted
    /// without one.
    /// </summary>
    private bool MoveToRootElement( XmlReader reader )
    {
        while( reader.Read() ) {
            if( reader.NodeType == XmlNodeType.Element ) {
                if( IsTargetElement( reader.Name ) ) {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The reader must already be on the root element. Its attributes go to the attribute hook,
    /// then child elements are read until the root's end tag.
    /// </summary>
    public override ImportSourceBase ReadSettings( XmlReader reader )
    {
        if( reader == null ) {
            throw new ArgumentNullException( StringTable.ejy( 2004103256 ) );
        }
        
        if( !IsTargetElement( reader.Name ) ) {
            throw new InvalidOperationException( StringTable.ejy( 2004109310 ) );
        }

        TSourceBuilder builder = new TSourceBuilder();
        
        if( reader.HasAttributes ) {
            ReadSettingsAttributes( reader, builder );
        }
        
        // Reading stops at the root's end tag, or early at the entries list, the documents list or
        // one other named element. This means the settings are returned even when data follows
        // them directly.
        while( reader.Read() ) {
            switch( reader.NodeType ) {
            case XmlNodeType.EndElement:
                if( IsTargetElement( reader.Name ) ) {
                    return (ImportSourceBase)builder.CloneOptions();
                }
                break;
            case XmlNodeType.Element:
                string name = reader.Name;
                // This element name is accepted and skipped without reading its content.
                if( name == StringTable.ejy( 2004108844 ) ) {
                } else {
                    if( name == StringTable.ejy( 2004108861 ) ) {
                        // An empty flag element counts as true.
                        if( reader.IsEmptyElement ) {
                            builder.SelectFoundFiles = true;
                        } else {
                            builder.SelectFoundFiles = XmlConvert.ToBoolean( reader.ReadString() );
                        }
                    } else {
                        if( name == StringTable.ejy( 2004208478 ) ) {
                            // This flag has no empty-element case: an empty element yields an
                            // empty string, which XmlConvert.ToBoolean rejects with
                            // FormatException.
                            builder.DontCheckForDuplicate = XmlConvert.ToBoolean( reader.ReadString() );
                        } else {
                            if( name == StringTable.ejy( 2004159227 ) ) {
                                // An empty filter element leaves the builder's filter as it was.
                                if( !reader.IsEmptyElement ) {
                                    builder.Filter = reader.ReadString();
                                }
                            } else {
                                if( name == StringTable.ejy( 2004211502 ) ) {
                                    builder.DatabaseId = reader.ReadString();
                                } else {
                                    if( name == StringTable.ejy( 2004108820 ) || name == StringTable.ejy( 2004108902 ) || name == StringTable.ejy( 2004108907 ) ) {
                                        return (ImportSourceBase)builder.CloneOptions();
                                    }

                                    // Any other element goes to the hook; its default returns
                                    // false, so unrecognised settings elements throw.
                                    if( !ReadSettingsElement( reader, builder ) ) {
                                        throw new InvalidOperationException( StringTable.ejy( 2004109310 ) );
                                    }
                                }
                            }
                        }
                    }
                }
                break;
            }
        }

        // Reached only when input ends before the root's end tag.
        return (ImportSourceBase)builder.CloneOptions();
    }

    /// <summary>
    /// Called with the reader on an entry start element. An empty element yields null, which the
    /// caller drops, even if it carries attributes.
    /// </summary>
    protected virtual ImportEntry ReadImportEntry( XmlReader reader )
    {
        if( reader.IsEmptyElement ) {
            return null;
        }

        TEntryBuilder builder = new TEntryBuilder();

        if( reader.HasAttributes ) {
            string isChecked = reader.GetAttribute( StringTable.ejy( 2004108913 ) );
            if( !string.IsNullOrEmpty( isChecked ) ) {
                builder.IsChecked = XmlConvert.ToBoolean( isChecked ); 
            }

            ImportStatus status;
            // A missing or unknown status name fails TryParse and leaves the builder's status
            // untouched.
            if( Enum.TryParse( reader.GetAttribute( StringTable.ejy( 2004106970 ) ), out status ) ) {
                builder.Status = status;
            }

            ReadImportEntryAttributes( reader, builder );
        }

        // Every node other than the entry's end tag, including text and whitespace, is handed to
        // the element hook, whose default accepts it.
        while( reader.Read() ) {
            if( reader.NodeType == XmlNodeType.EndElement && reader.Name == StringTable.ejy( 2004108864 ) ) { 
                // Duplicate yields the finished TEntry; FinalizeImportEntry then lets a subclass
                // adjust it with the builder still available.
                return FinalizeImportEntry( builder, builder.Duplicate() );
            }

            if( !ReadImportEntryElement( reader, builder ) ) {
                throw new InvalidOperationException( StringTable.ejy( 2004109310 ) );
            }
        }
        // Input ending before the entry's end tag still yields an entry built from what was read.
        return FinalizeImportEntry( builder, builder.Duplicate() );
    }

    /// <summary>
    /// The default returns the duplicated entry unchanged.
    /// </summary>
    protected virtual TEntry FinalizeImportEntry( TEntryBuilder parsedEntry, TEntry baseEntry )
    {
        return baseEntry;
    }

    /// <summary>
    /// Finds the root, then the first entries list below it; a missing or empty list gives an empty
    /// result.
    /// </summary>
    public override IEnumerable<ImportEntry> ReadImportEntries( XmlReader reader )
    {
        if( reader == null ) {
            throw new ArgumentNullException( StringTable.ejy( 2004103256 ) );
        }

        if( !MoveToRootElement( reader ) ) {
            throw new InvalidOperationException( StringTable.ejy( 2004109310 ) );
        }

        LinkedList<ImportEntry> entries = new LinkedList<ImportEntry>();

        if( reader.ReadToDescendant( StringTable.ejy( 2004108820 ) ) ) {
            if( !reader.IsEmptyElement ) {
                while( reader.Read() ) {
                    switch( reader.NodeType ) {
                    // Inside the list only entry elements are allowed; any other element leaves
                    // this block and hits the throw below.
                    case XmlNodeType.Element: {
                        string name = reader.Name;
                        if( name != null && name == StringTable.ejy( 2004108864 ) ) { 
                            var entry = ReadImportEntry( reader );
                            if( entry != null ) {
                                entries.AddLast( entry );
                            }
                            break;
                        }
                    }
                    throw new InvalidOperationException( StringTable.ejy( 2004109310 ) );
                    // Only the list's own end tag ends the loop; other end tags and text nodes are
                    // passed over.
                    case XmlNodeType.EndElement:
                        if( reader.Name == StringTable.ejy( 2004108820 ) ) {
                            return entries;
                        }

                        break;
                    }

                }
            }
        }

        return entries;
    }

    /// <summary>
    /// Called with the reader on a document start element; an empty element yields null and is
    /// dropped by the caller.
    /// </summary>
    protected virtual Fb2DocumentEntry ReadDocumentEntry( XmlReader reader )
    {
        if( reader.IsEmptyElement ) {
            return null;
        }

        TDocumentBuilder builder = new TDocumentBuilder();

        if( reader.HasAttributes ) {
            ImportStatus status;
            if( Enum.TryParse( reader.GetAttribute( StringTable.ejy( 2004106970 ) ), out status ) ) {
                builder.Status = status;
            }

            ReadDocumentEntryAttributes( reader, builder );
        }

        while( reader.Read() ) {
            if( reader.NodeType == XmlNodeType.EndElement && reader.Name == StringTable.ejy( 2004103655 ) ) {
                // On the document's end tag the matching entry is built first and handed to
                // BuildEntry, which produces the document entry.
                TEntry entry = BuildImportEntry( builder );
                return (Fb2DocumentEntry)builder.BuildEntry( entry );
            }

            if( reader.NodeType == XmlNodeType.Element ) {
                string name = reader.Name;
                // Known child elements fill the builder, yet every node, known or not, is still
                // offered to the element hook afterwards.
                if( name == StringTable.ejy( 2004106783 ) ) {
                    // An empty BookId element leaves the id unset.
                    if( !reader.IsEmptyElement ) {
                        builder.BookId = XmlConvert.ToInt32( reader.ReadString() );
                    }
                } else if( name == StringTable.ejy( 2004205645 ) ) {
                    builder.FileName = reader.ReadString();
                } else if( name == StringTable.ejy( 2004108884 ) ) {
                    // Dates are written in Local mode with the local offset; RoundtripKind reads
                    // that offset back, so the value returns as local time.
                    builder.FileDate = XmlConvert.ToDateTime( reader.ReadString(), XmlDateTimeSerializationMode.RoundtripKind );
                } else if( name == StringTable.ejy( 2004107160 ) ) {
                    builder.FileSize = XmlConvert.ToInt64( reader.ReadString() );
                } else if( name == StringTable.ejy( 2004108967 ) ) {
                    builder.ErrorText = reader.ReadString();
                } else if( name == StringTable.ejy( 2004108983 ) ) {
                    builder.BackupFileName = reader.ReadString();
                }
            }

            if( !ReadDocumentEntryElement( reader, builder ) ) {
                throw new InvalidOperationException( StringTable.ejy( 2004109310 ) );
            }
        }

        {
            // Reached when input ends inside the document element; the document is still built
            // from what was read.
            TEntry entry = BuildImportEntry( builder );
            return (Fb2DocumentEntry)builder.BuildEntry( entry );
        }
    }

    /// <summary>
    /// Mirrors ReadImportEntries for the documents list; a missing or empty list gives an empty
    /// result.
    /// </summary>
    public override IEnumerable<Fb2DocumentEntry> ReadDocumentEntries( XmlReader reader )
    {
        if( reader == null ) {
            throw new ArgumentNullException( StringTable.ejy( 2004103256 ) );
        }

        if( !MoveToRootElement( reader ) ) {
            throw new InvalidOperationException( StringTable.ejy( 2004109310 ) );
        }

        LinkedList<Fb2DocumentEntry> documents = new LinkedList<Fb2DocumentEntry>();

        if( reader.ReadToDescendant( StringTable.ejy( 2004108907 ) ) ) { 
            if( !reader.IsEmptyElement ) {
                while( reader.Read() ) {
                    switch( reader.NodeType ) {
                    case XmlNodeType.Element: {
                        string name = reader.Name;
                        // Only document elements are allowed here; any other element falls to the
                        // throw below.
                        if( name != null && name == StringTable.ejy( 2004103655 ) ) { 
                            var document = ReadDocumentEntry( reader );
                            if( document != null ) {
                                documents.AddLast( document );
                            }
                            break;
                        }
                    }
                    throw new InvalidOperationException( StringTable.ejy( 2004109310 ) );
                    case XmlNodeType.EndElement:
                        if( reader.Name == StringTable.ejy( 2004108907 ) ) {
                            return documents;
                        }
                        break;
                    }

                }
            }
        }

        return documents;
    }

    #region Writing to file

    /// <summary>
    /// Writes the four settings as child elements of the root; ReadSettings accepts them in any
    /// order.
    /// </summary>
    protected virtual void WriteSettings( XmlWriter writer, TSource settings )
    {
        writer.WriteElementString( StringTable.ejy( 2004211502 ), settings.DatabaseId );
        writer.WriteElementString( StringTable.ejy( 2004108861 ), XmlConvert.ToString( settings.SelectFoundFiles ) );
        writer.WriteElementString( StringTable.ejy( 2004159227 ), settings.Filter );
        writer.WriteElementString( StringTable.ejy( 2004208478 ), XmlConvert.ToString( settings.DontCheckForDuplicate ) ); 
    }

    private void WriteImportEntry( XmlWriter writer, TEntry entry )
    {
        writer.WriteStartElement( StringTable.ejy( 2004108864 ) );
        try {
            writer.WriteAttributeString( StringTable.ejy( 2004108913 ), XmlConvert.ToString( entry.IsChecked ) );
            // Status is written by name so that Enum.TryParse in the readers maps it back.
            writer.WriteAttributeString( StringTable.ejy( 2004106970 ), Enum.GetName( typeof( ImportStatus ), entry.Status ) );
            WriteImportEntryAttributes( writer, entry );
        } finally {
            // finally closes the element even if a hook throws, keeping the writer's nesting
            // balanced.
            writer.WriteEndElement();
        }
    }

    private void WriteImportEntries( XmlWriter writer, IEnumerable<ImportEntry> entries )
    {
        writer.WriteStartElement( StringTable.ejy( 2004108820 ) );
        try {
            // The foreach casts each item to TEntry, so an entry of another type throws
            // InvalidCastException.
            foreach( TEntry entry in entries ) {
                WriteImportEntry( writer, entry );
            }
        } finally {
            writer.WriteEndElement();
        }
    }

    private void WriteDocumentEntry( XmlWriter writer, TDocument document )
    {
        writer.WriteStartElement( StringTable.ejy( 2004103655 ) );
        try {
            writer.WriteAttributeString( StringTable.ejy( 2004106970 ), Enum.GetName( typeof( ImportStatus ), document.Status ) );
            WriteDocumentEntryAttributes( writer, document );
            // Optional values are omitted when absent, and the reader then leaves them unset;
            // FileSize and FileName are always written.
            if( document.BookId.HasValue ) {
                writer.WriteElementString( StringTable.ejy( 2004106783 ), XmlConvert.ToString( document.BookId.Value ) );
            }
            writer.WriteElementString( StringTable.ejy( 2004205645 ), document.FileName );
            if( document.FileDate.HasValue ) {
                writer.WriteElementString( StringTable.ejy( 2004108884 ), XmlConvert.ToString( document.FileDate.Value, XmlDateTimeSerializationMode.Local ) );
            }
            writer.WriteElementString( StringTable.ejy( 2004107160 ), XmlConvert.ToString( document.FileSize ) );
            if( !string.IsNullOrEmpty( document.ErrorText ) ) {
                writer.WriteElementString( StringTable.ejy( 2004108967 ), document.ErrorText );
            }
            if( !string.IsNullOrEmpty( document.BackupFileName ) ) {
                writer.WriteElementString( StringTable.ejy( 2004108983 ), document.BackupFileName );
            }
        } finally {
            writer.WriteEndElement();
        }
    }

    private void WriteDocumentEntries( XmlWriter writer, IEnumerable<Fb2DocumentEntry> documents )
    {
        writer.WriteStartElement( StringTable.ejy( 2004108907 ) );
        try {
            // Each item is cast to TDocument, so documents of another type throw
            // InvalidCastException.
            foreach( TDocument document in documents ) {
                WriteDocumentEntry( writer, document );
            }
        } finally {
            writer.WriteEndElement();
        }
    }

    public override void WriteDocument( XmlWriter writer, ImportSourceBase settings, IEnumerable<ImportEntry> entries, IEnumerable<Fb2DocumentEntry> documents )
    {
        // All arguments are checked before anything is written, so a null argument leaves the
        // writer untouched.
        if( writer == null ) {
            throw new ArgumentNullException( StringTable.ejy( 2004105552 ) );
        }

        if( settings == null ) {
            throw new ArgumentNullException( StringTable.ejy( 2004105668 ) );
        }

        if( entries == null ) {
            throw new ArgumentNullException( StringTable.ejy( 2004108928 ) );
        }
        if( documents == null ) {
            throw new ArgumentNullException( StringTable.ejy( 2004108946 ) );
        }

        // Nested try/finally blocks close the root and the document even when a section throws.
        writer.WriteStartDocument();
        try {
            writer.WriteStartElement( XmlRootElementName );
            try {
                // Sections are written in the order the readers expect: settings, then the entries
                // list, then the documents list.
                WriteSettings( writer, (TSource)settings );
                WriteImportEntries( writer, entries );
                WriteDocumentEntries( writer, documents );
            } finally {
                writer.WriteEndElement();
            }
        } finally {
            writer.WriteEndDocument();
        }
    }

    #endregion

    /// <summary>
    /// Default hooks: attribute readers and writers do nothing, settings elements are rejected, and
    /// entry and document child nodes are accepted and ignored.
    /// </summary>
    protected virtual void ReadSettingsAttributes( XmlReader reader, TSourceBuilder builder )
    {
    }

    protected virtual bool ReadSettingsElement( XmlReader reader, TSourceBuilder builder )
    {
        return false;
    }

    protected virtual void ReadImportEntryAttributes( XmlReader reader, TEntryBuilder builder )
    {
    }

    protected virtual bool ReadImportEntryElement( XmlReader reader, TEntryBuilder builder )
    {
        return true;
    }

    protected virtual void ReadDocumentEntryAttributes( XmlReader reader, TDocumentBuilder builder )
    {
    }

    protected virtual bool ReadDocumentEntryElement( XmlReader reader, TDocumentBuilder builder )
    {
        return true;
    }

    protected virtual void WriteImportEntryAttributes( XmlWriter writer, TEntry baseEntry )
    {
    }

    protected virtual void WriteDocumentEntryAttributes( XmlWriter writer, TDocument baseEntry )
    {
    }
}
