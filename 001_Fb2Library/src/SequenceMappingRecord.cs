/*
 * LINQ to SQL row of SEQUENCES_MAPPING pairing a source id with a sequence id that may be null.
 */
using System.Data.Linq.Mapping;

[Table(Name = "SEQUENCES_MAPPING")]
internal sealed class SequenceMappingRecord
{
  [Column(Name = "SEQUENCEID")]
  public int? SequenceId { get; set; }

  [Column(Name = "SOURCEID")]
  public int SourceId { get; set; }
}
