/*
 * Maps rows of the "archives" table to an id and a file name.
 */
using System.Data.Linq.Mapping;

[Table(Name = "archives")]
internal sealed class ArchiveEntity
{
    [Column(Name = "id")]
    public int Id { get; set; }
    [Column(Name = "file_name")]
    public string Filename { get; set; }
}
