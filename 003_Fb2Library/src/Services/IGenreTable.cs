/*
 * An enumerable set of genres that also gives its genre groups.
 */
using System.Collections.Generic;

namespace Fb2Library.Services
{
	public interface IGenreTable : IEnumerable<IGenreInfo>
	{
		IEnumerable<IGenreInfo> Groups { get; }
	}
}
