using System.Collections.Generic;

namespace Fb2Library.ObjectModel
{
    /// <summary>
    /// A series the book is in, with the book's number in it; a series may hold sub-series.
    /// </summary>
    public interface ISequenceInfoNode
    {
        string Name { get; set; }
        int? Number { get; set; }
        IList<ISequenceInfoNode> Children { get; }
    }
}
