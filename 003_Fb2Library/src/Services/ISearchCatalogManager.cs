using System;

namespace Fb2Library.Services
{
	public enum IndexStatus { Unknown, Normal, NotExists, Obsolete, Outdated }

	public interface ISearchCatalogManager
	{
		bool Exists { get; }

		CatalogStatus CatalogStatus { get; }
		IndexStatus IndexStatus { get; }

		/// <summary>
		/// LastModified and NumberOfItems are nullable.
		/// </summary>
		DateTime? LastModified { get; }
		int? NumberOfItems { get; }

		void Reindex();
	}
}
