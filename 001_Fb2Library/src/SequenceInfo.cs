/*
 * Maps rows of the "sequences" table for LINQ to SQL and serves them as ISequenceInfoNode. The id,
 * value and number columns fill Id, Name and Number. Children has no column mapping: it starts as
 * an empty list that is never loaded from the table.
 */
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using Fb2Library.ObjectModel;

[Table(Name = "sequences")]
internal sealed class SequenceInfo : ISequenceInfoNode
{
    private readonly List<ISequenceInfoNode> children;
    private int id;
    private string name;
    private int? number;

    public SequenceInfo()
    {
        this.children = new List<ISequenceInfoNode>();
    }

    [Column(Name = "id")]
    public int Id
    {
        get
        {
            return this.id;
        }
        set
        {
            this.id = value;
        }
    }

    /// <summary>
    /// The database column is "value", not "name".
    /// </summary>
    [Column(Name = "value")]
    public string Name
    {
        get
        {
            return this.name;
        }
        set
        {
            this.name = value;
        }
    }

    /// <summary>
    /// Number is nullable, so a NULL column value loads as null rather than 0.
    /// </summary>
    [Column(Name = "number")]
    public int? Number
    {
        get
        {
            return this.number;
        }
        set
        {
            this.number = value;
        }
    }

    public IList<ISequenceInfoNode> Children
    {
        get
        {
            return this.children;
        }
    }
}
