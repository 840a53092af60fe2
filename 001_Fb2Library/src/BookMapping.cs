/*
 * Maps rows of the BOOK_MAPPING table for LINQ to SQL, pairing a nullable book id with a required
 * source id.
 */
using System.Data.Linq.Mapping;

[Table(Name = "BOOK_MAPPING")]
internal sealed class BookMapping
{
	private int? bookId;
	private int sourceId;

	[Column(Name = "BOOKID")]
	public int? BookId
	{
		get
		{
			return bookId;
		}
		set
		{
			bookId = value;
		}
	}

	[Column(Name = "SOURCEID")]
	public int SourceId
	{
		get
		{
			return sourceId;
		}
		set
		{
			sourceId = value;
		}
	}
}
