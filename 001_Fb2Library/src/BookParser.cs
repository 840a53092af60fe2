/*
 * Turns a semicolon-separated book catalogue into LibraryBookNode objects. ReadFieldMap must be
 * called first: it consumes the header line and maps column names to positions. EnumerateBooks
 * then reads every remaining line from the same reader, one book per line, and ParseLine looks
 * each field up by column name.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using Fb2Library.ObjectModel;

internal sealed class BookParser
{
	/// <summary>
	/// Splits "Last,First,Middle" on commas with empty parts kept, so "Smith,,John" gives an empty
	/// first name and middle name "John"; parts after the third are ignored.
	/// </summary>
	private static AuthorRecord ReadAuthor(string author)
	{
		AuthorRecord authorInfo = new AuthorRecord();
		string[] authorParts = author.Split(new char[] { ',' });
		authorInfo.LastName = authorParts[0];
		if (authorParts.Length > 1)
			authorInfo.FirstName = authorParts[1];
		if (authorParts.Length > 2)
			authorInfo.MiddleName = authorParts[2];

		return authorInfo;
	}

	private static LibraryBookNode ParseLine(string[] parts, NameIndexMap columns)
	{
		LibraryBookNode book = new LibraryBookNode();
		// Authors are colon-separated with empty entries dropped, so "A,B:C,D:" yields two
		// authors; genres below follow the same rule.
		string[] authors = parts[columns.IndexOf("Authors")].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
		foreach (string author in authors)
			book.Authors.Add(ReadAuthor(author));

		string[] genres = parts[columns.IndexOf("Genres")].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
		foreach (string genre in genres)
		{
			GenreInfoNode genreInfo = new GenreInfoNode();
			genreInfo.Genre = genre;
			book.Genres.Add(genreInfo);
		}

		book.BookTitle = parts[columns.IndexOf("BookTitle")];

		// A series node is added only when a series title is present; an unparsable index leaves
		// its number null.
		if (!string.IsNullOrEmpty(parts[columns.IndexOf("SeriesTitle")]))
		{
			SequenceInfoNode sequenceInfo = new SequenceInfoNode();
			sequenceInfo.Name = parts[columns.IndexOf("SeriesTitle")];
			int number;
			if (Int32.TryParse(parts[columns.IndexOf("SeriesIndex")], out number))
			{
				sequenceInfo.Number = number;
			}

			book.Sequences.Add(sequenceInfo);
		}

		book.FileName = parts[columns.IndexOf("FileName")];

		long fileSize;
		if (Int64.TryParse(parts[columns.IndexOf("SizeInBytes")], out fileSize))
			book.FileSize = fileSize;

		int deleted;
		if (Int32.TryParse(parts[columns.IndexOf("Removed")], out deleted))
			book.IsDeleted = deleted > 0;

		int index;
		// FileIndex and Folder are optional columns, so their presence is checked before lookup.
		if (columns.Contains("FileIndex") && Int32.TryParse(parts[columns.IndexOf("FileIndex")], out index))
			book.FileIndex = index;

		// The extension gains a leading dot: "fb2" becomes ".fb2".
		book.Extension = "." + parts[columns.IndexOf("Extension")];

		if (columns.Contains("Folder"))
			book.Folder = parts[columns.IndexOf("Folder")];

		book.LibraryId = parts[columns.IndexOf("ID")];

		book.Lang = parts[columns.IndexOf("Language")];

		book.Keywords = parts[columns.IndexOf("Keywords")];

		return book;
	}

	/// <summary>
	/// Deferred, so nothing is read until enumeration and the reader must stay open until then;
	/// empty fields are kept so positions line up with the header.
	/// </summary>
	public static IEnumerable<LibraryBookNode> EnumerateBooks(TextReader reader, NameIndexMap columns)
	{
		string record;
		while ((record = reader.ReadLine()) != null)
		{
			string[] parts = record.Split(new char[] { ';' }, StringSplitOptions.None);
			yield return ParseLine(parts, columns);
		}
	}

	public static NameIndexMap ReadFieldMap(TextReader reader)
	{
		if (reader == null)
			throw new System.ArgumentNullException("reader");

		string header = reader.ReadLine();
		// Input with no lines at all gives null rather than a map.
		if (header == null)
			return null;

		string[] parts = header.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
		return new NameIndexMap(parts);
	}
}
