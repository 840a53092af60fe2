/*
 * Reads and writes import settings under the "importers.myhomelib" root element: the file name,
 * the library folder, and the download host stored by its enum name. ReadImportSource asks the
 * import strategy for the source's entries and caches their books by key, and ReadImportEntries
 * caches the saved entries by key. Later element readers and BuildImportEntry resolve keys against
 * these caches. ReadImportSource must therefore run before entries are read or built, because only
 * BuildImportEntry checks its cache for null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using Fb2Library;
using Fb2Library.Import;
using Fb2Library.Import.MyHomeLib;

sealed class ImportSettingsSerializer : ImportXmlSerializerBase<ImportSettingsModel, ImportSettingsTarget, BookImportEntry, BookItemFactory, BookDocumentEntry, BookKeyConverter> {

	readonly IImportStrategy _importService;

	ImportSettingsSerializer.BookCollection2 _bookCollection;

	ImportSettingsSerializer.ImportEntryCollection _importEntries;

	public ImportSettingsSerializer(IImportStrategy importService) {
		this._importService = importService;
	}

	public override string XmlRootElementName {
		get { return "importers.myhomelib"; }
	}

	protected override bool IsTargetElement(string rootName) {
		return rootName == XmlRootElementName;
	}

	protected override BookImportEntry BuildImportEntry(BookKeyConverter bookKey) {
		// Saved entries from ReadImportEntries take priority over loaded books, so earlier
		// import choices survive. A key found in neither gives null.
		if (_importEntries != null && bookKey.BookKey != null && _importEntries.Contains(bookKey.BookKey)) {
			return _importEntries[bookKey.BookKey];
		} else {
			// _bookCollection is dereferenced without a null check, so ReadImportSource must
			// already have run.
			if (bookKey.BookKey != null && _bookCollection.Contains(bookKey.BookKey)) {
				return new BookImportEntry(_bookCollection[bookKey.BookKey]);
			}
		}
		return null;
	}

	public override ImportSourceBase ReadImportSource(XmlReader reader) {
		ImportSourceBase source = base.ReadImportSource(reader);
		IEnumerable<ImportEntry> entries = _importService.EnumerateEntries(source, new NullTaskToken());
		_bookCollection = new ImportSettingsSerializer.BookCollection2();
		if (entries != null) {
			LibraryBookNode book;
			string key;
			// Each entry is cast to BookImportEntry, so an entry of any other type throws
			// InvalidCastException.
			foreach (BookImportEntry entry in entries) {
				book = entry.Book;
				key = book.BookKey;
				// The first entry with a given key wins. For example, entries with keys "x", "x"
				// and null store only the first book.
				if (key != null && !_bookCollection.Contains(key)) {
					_bookCollection.Add(book);
				}
			}
		}
		return source;
	}

	public override IEnumerable<ImportEntry> ReadImportEntries(XmlReader reader) {
		IEnumerable<ImportEntry> entries = base.ReadImportEntries(reader);
		// The cache is rebuilt on every call, so only the most recently read entries are looked
		// up.
		_importEntries = new ImportSettingsSerializer.ImportEntryCollection();
		string key;
		foreach (BookImportEntry entry in entries) {
			key = entry.Book.BookKey;
			if (key != null && !_importEntries.Contains(key)) {
				_importEntries.Add(entry);
			}
		}
		return entries;
	}

	protected override bool ReadSettingsElement(XmlReader reader, ImportSettingsTarget collection) {
		switch (reader.Name) {
			case "filename" : {
				collection.FileName = reader.ReadString();
				return true;
			}
			case "folder" : {
				collection.LibraryFolder = reader.ReadString();
				return true;
			}
			case "url" : {
				MyHomeLibDownloadHost downloadHost;
				// An unparseable value leaves DownloadHost unchanged, but the element still counts
				// as handled.
				if (Enum.TryParse<MyHomeLibDownloadHost>(reader.ReadString(), out downloadHost)) {
					collection.DownloadHost = downloadHost;
				}
				return true;
			}
		}
		// Any other element name is reported as not recognised here.
		return false;
	}

	protected override bool ReadImportEntryElement(XmlReader reader, BookItemFactory bookItem) {
		switch (reader.NodeType) {
			case XmlNodeType.Text : {
				// The text content is taken as a book key. A key missing from the cache leaves
				// bookItem.Book unset.
				string key = reader.Value;
				if (key != null && _bookCollection.Contains(key)) {
					bookItem.Book = _bookCollection[key];
				}
				return true;
			}
		}
		// Every other node type is also reported as handled.
		return true;
	}

	protected override bool ReadDocumentEntryElement(XmlReader reader, BookKeyConverter bookKey) {
		switch (reader.NodeType) {
			case XmlNodeType.Element : {
				// Only a "filename" child sets the key, and other child elements are skipped.
				switch (reader.Name) {
					case "filename" : {
						bookKey.BookKey = reader.ReadString();
						break;
					}
				}
				break;
			}
		}
		return true;
	}

	protected override void WriteSettings(XmlWriter writer, ImportSettingsModel val) {
		base.WriteSettings(writer, val);
		writer.WriteElementString ("filename", val.FileName);
		writer.WriteElementString ("folder", val.LibraryFolder);
		// The host is written by name, matching the Enum.TryParse read of "url".
		writer.WriteElementString ("url", Enum.GetName (typeof(MyHomeLibDownloadHost), val.DownloadHost));
	}

	protected override void WriteImportEntryAttributes(XmlWriter writer, BookImportEntry entry) {
		string key = entry.Book.BookKey;
		if (key != null) {
			// The key is written as bare text, which is the form ReadImportEntryElement reads back
			// from a Text node.
			writer.WriteString(key);
		}
	}

	protected override void WriteDocumentEntryAttributes(XmlWriter writer, BookDocumentEntry value) {
		string key = value.Book.BookKey;
		if (key != null) {
			// This "filename" element is the one ReadDocumentEntryElement reads back into BookKey.
			writer.WriteElementString("filename", key);
		}
	}

	sealed class BookCollection2 : KeyedCollection<string, LibraryBookNode> {
		/// <summary>
		/// Books are keyed by BookKey, and callers skip null keys before adding.
		/// </summary>
		protected override string GetKeyForItem(LibraryBookNode book) {
			return book.BookKey;
		}
	}

	sealed class ImportEntryCollection : KeyedCollection<string, BookImportEntry> {
		protected override string GetKeyForItem(BookImportEntry entry) {
			return entry.Book.BookKey;
		}
	}
}
