/*
 * Reports a search catalog's existence, activity, index status, last change time and item count,
 * and starts a reindex.
 */
using System;

namespace Fb2Library.Services
{
	/// <summary>
	/// Several names share the five base values, so, for example, Indexed, UpToDate and Normal
	/// compare equal.
	/// </summary>
	public enum IndexStatus { Unknown, Normal, NotExists, Obsolete, Outdated, Empty, Indexed = Normal, UpToDate = Normal, Missing = NotExists, IndexAbsent = NotExists, Corrupted = Obsolete, CorruptedError = Obsolete, RequireUpdate = Outdated }

	public interface ISearchCatalogManager
	{
		bool Exists { get; }

		CatalogStatus CatalogStatus { get; }
		IndexStatus IndexStatus { get; }

		DateTime? LastModified { get; }
		int? NumberOfItems { get; }

		void Reindex();
	}
}
