using System.Collections.Generic;
using Fb2Library.Entities;

namespace Fb2Library.Import
{
	/// <summary>
	/// What one book's write has added so far: the authors and series created for it, announced to the
	/// access provider once the write is done.
	/// </summary>
	public interface IDataAccessTransaction
	{
		IList<Author> AddedAuthors { get; }

		IList<Fb2Library.Entities.SequenceInfo> AddedSequences { get; }
	}
}
