/*
 * Extends the book entity as a BOOK table row, adding two column-backed flags that tell whether
 * the book has an annotation and a cover image.
 */
using System.Data.Linq.Mapping;
using Fb2Library.Entities;

[Table(Name = "BOOK")]
public sealed class BookRecord : BookInfo
{
	private bool hasAnnotation;
	private bool hasCoverimage;

	[Column(Name = "HasAnnotation")]
	public bool HasAnnotation
	{
		get
		{
			return hasAnnotation;
		}
		set
		{
			hasAnnotation = value;
		}
	}

	[Column(Name = "HasCoverimage")]
	public bool HasCoverimage
	{
		get
		{
			return hasCoverimage;
		}
		set
		{
			hasCoverimage = value;
		}
	}
}
