/*
 * Maps rows of the AUTOR_MAPPING table to a nullable author id and a source id.
 */
using System.Data.Linq.Mapping;

#region Author mapping

[Table(Name = "AUTOR_MAPPING")]
sealed class AuthorMapping
{
	[Column(Name = "AUTORID")]
	public int? AuthorId { get; set; }

	[Column(Name = "SOURCEID")]
	public int SourceId { get; set; }
}

#endregion
