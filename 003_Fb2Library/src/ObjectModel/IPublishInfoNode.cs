/*
 * Read-only publishing data: book name, publisher, city, optional year, ISBN and the edition's
 * series.
 */
using System.Collections.Generic;

namespace Fb2Library.ObjectModel
{
    public interface IPublishInfoNode
    {
        string BookName { get; }
        string Publisher { get; }
        string City { get; }
        int? Year { get; }
        string ISBN { get; }
        IList<ISequenceInfoNode> Sequences { get; }
    }
}
