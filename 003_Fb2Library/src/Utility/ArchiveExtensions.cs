using System.IO;
using Fb2Library.Entities;

namespace Fb2Library.Utility
{
	/// <summary>
	/// The streams BookInfo hands out from what its row holds: the cover image and the book's
	/// content kept in the database, else the book's file.
	/// </summary>
	public static class ArchiveExtensions
	{
		public static Stream GetCoverStream(BookInfo book, string key)
		{
			return book.Coverpage == null ? null : new MemoryStream(book.Coverpage, false);
		}

		public static Stream GetFileStream(BookInfo book)
		{
			if (book.Text != null)
			{
				return new MemoryStream(book.Text, false);
			}
			return File.OpenRead(Path.Combine(book.FilePath ?? string.Empty, book.FileName));
		}
	}
}
