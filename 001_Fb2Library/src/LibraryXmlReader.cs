/*
 * Streams book records out of a library XML listing whose root element must be "library".
 * ReadBooks moves the reader onto the root, then walks forward node by node and passes each
 * "bookinfo" element to FetchBookInfo. FetchBookInfo in turn sends nested "file", "author" and
 * "genre" elements to their own readers. Each Fetch method starts on its element's start tag. It
 * returns on that element's end tag, or still on the start tag when the element is empty, so the
 * caller's next Read moves past it. All methods share the one forward-only reader, and books are
 * produced lazily as the caller enumerates.
 */
using System;
using Fb2Library.Entities;
using Fb2Library.ObjectModel;

internal sealed class LibraryXmlReader
{
	#region Methods

	/// <summary>
	/// Skips the declaration, comments and whitespace up to the first element. It returns false for
	/// a document with no element at all and throws when that element is not "library".
	/// </summary>
	private static bool MoveToRootElement(System.Xml.XmlTextReader xmlReader)
	{
		while (xmlReader.Read())
		{
			if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
			{
				if (xmlReader.Name != "library")
					throw new InvalidProgramException("Unexpected root element: " + xmlReader.Name);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Both FileIndex and FileSize are parsed from the "size" attribute, and a value that fails to
	/// parse leaves the property untouched. For example, 3000000000 fits a long but not an int, so
	/// it sets FileSize and leaves FileIndex unset.
	/// </summary>
	private static void FetchEntityInfo(System.Xml.XmlTextReader xmlReader, LibraryBookNode entity)
	{
		if (xmlReader.HasAttributes)
		{
			int ec;
			if (int.TryParse(xmlReader.GetAttribute("size"), out ec))
			{
				entity.FileIndex = ec;
			}
			entity.Folder = xmlReader.GetAttribute("folder");
			entity.Extension = xmlReader.GetAttribute("ext");
			entity.FileName = xmlReader.GetAttribute("name");
			long size;
			if (long.TryParse(xmlReader.GetAttribute("size"), out size))
			{
				entity.FileSize = size;
			}
		}
		if (!xmlReader.IsEmptyElement)
		{
			// Unlike the other readers, this loop reads first, because the current node is the
			// "file" start tag itself.
			while (xmlReader.Read())
			{
				switch (xmlReader.NodeType)
				{
					case System.Xml.XmlNodeType.EndElement:
						if (xmlReader.Name == "file")
							return;
						break;
				}
			}
		}
	}

	#endregion
	#region Methods-Fetching

	/// <summary>Считывает элемент "author".</summary>
	private static AuthorRecord FetchAuthorInfo(System.Xml.XmlTextReader xmlReader)
	{
		AuthorRecord entity = new AuthorRecord();

		if (xmlReader.HasAttributes)
		{
			entity.FirstName = xmlReader.GetAttribute("first");
			entity.MiddleName = xmlReader.GetAttribute("middle");
			entity.LastName = xmlReader.GetAttribute("last");
		}

		if (xmlReader.IsEmptyElement)
			return entity;

		while (true)
		{
			switch (xmlReader.NodeType)
			{
				case System.Xml.XmlNodeType.EndElement:
					if (xmlReader.Name == "author")
						return entity;
					break;
			}
			if (!xmlReader.Read())
				break;
		}

		return entity;
	}

	/// <summary>Считывает элемент "genre".</summary>
	private static GenreInfoNode FetchGenreInfo(System.Xml.XmlTextReader xmlReader)
	{
		GenreInfoNode entity = new GenreInfoNode();

		if (xmlReader.HasAttributes)
		{
			entity.Genre = xmlReader.GetAttribute("value");
		}

		if (xmlReader.IsEmptyElement)
			return entity;

		while (true)
		{
			switch (xmlReader.NodeType)
			{
				case System.Xml.XmlNodeType.EndElement:
					if (xmlReader.Name == "genre")
						return entity;
					break;
			}
			if (!xmlReader.Read())
				break;
		}

		return entity;
	}

	private static LibraryBookNode FetchBookInfo(System.Xml.XmlTextReader xmlReader)
	{
		LibraryBookNode entity = new LibraryBookNode();

		if (xmlReader.HasAttributes)
		{
			entity.BookTitle = xmlReader.GetAttribute("sec");
			string seriesName = xmlReader.GetAttribute("seq");
			// A sequence is recorded only for a non-empty "seq"; a missing or non-numeric "seqno"
			// leaves its Number unset.
			if (!string.IsNullOrEmpty(seriesName))
			{
				SequenceInfoNode sequence = new SequenceInfoNode();
				sequence.Name = seriesName;

				int numberOf;
				if (int.TryParse(xmlReader.GetAttribute("seqno"), out numberOf))
				{
					sequence.Number = numberOf;
				}

				entity.Sequences.Add(sequence);
			}
		}

		if (xmlReader.IsEmptyElement)
			return entity;

		while (true)
		{
			switch (xmlReader.NodeType)
			{
				case System.Xml.XmlNodeType.Element:
					switch (xmlReader.Name)
					{
						case "file":
							FetchEntityInfo(xmlReader, entity);
							// LibraryId is copied from the file name, so a book with no "file"
							// child keeps the default LibraryId.
							entity.LibraryId = entity.FileName;
							break;
						case "author":
							entity.Authors.Add(FetchAuthorInfo(xmlReader));
							break;
						case "genre":
							entity.Genres.Add(FetchGenreInfo(xmlReader));
							break;
					}
					break;
				case System.Xml.XmlNodeType.EndElement:
					if (xmlReader.Name == "bookinfo")
						return entity;
					break;
			}
			if (!xmlReader.Read())
				break;
		}

		return entity;
	}

	#endregion
	#region Methods-Enumeration

	public static System.Collections.Generic.IEnumerable<LibraryBookNode> ReadBooks(System.Xml.XmlTextReader xmlReader)
	{
		if (!MoveToRootElement(xmlReader))
			yield break;

		while (true)
		{
			switch (xmlReader.NodeType)
			{
				case System.Xml.XmlNodeType.Element:
					switch (xmlReader.Name)
					{
						case "bookinfo":
							yield return FetchBookInfo(xmlReader);
							break;
					}
					break;
			}
			if (!xmlReader.Read())
				break;
		}
	}

	#endregion
}
