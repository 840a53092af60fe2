using System.Xml.Linq;

namespace Fb2Library.Entities
{
	/// <summary>
	/// A book as the list names it: its title, and the store element whose href is the file the
	/// book is kept in (none when the book has no file).
	/// </summary>
	public sealed class BookDescription
	{
		private readonly BookInfo book;

		public BookDescription(BookInfo book)
		{
			this.book = book;
		}

		public string BookTitle
		{
			get { return book.BookTitle; }
		}

		public XElement StoreElement
		{
			get { return string.IsNullOrEmpty(book.FileName) ? null : new XElement("store", new XAttribute("href", book.FileName)); }
		}
	}
}
