/*
 * Maps rows of the SEQUENCES table to their SEQUENCEID column through LINQ to SQL attributes.
 */
using System.Data.Linq.Mapping;

[Table(Name = "SEQUENCES")]
internal sealed class SequenceRecord
{
    [Column(Name = "SEQUENCEID")]
    public int SequenceId { get; set; }
}
