using System.Collections.Generic;

namespace Fb2Library.ObjectModel
{
    /// <summary>
    /// A series the book is in, with the book's number in it; a series may hold sub-series.
    /// </summary>
    public interface ISequenceInfoNode
    {
        string Name { get; }
        int? Number { get; }
        IList<ISequenceInfoNode> Children { get; }
    }
}
