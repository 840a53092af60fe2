using System;

namespace Fb2Library
{
	/// <summary>
	/// Which book counts a browsing page has loaded: those of every book, or those of the books at hand. The authors,
	/// genres and series pages each name the two flags their own way.
	/// </summary>
	[Flags]
	internal enum LoadFlags
	{
		None = 0,
		TotalCounts = 1,
		AvailableCounts = 2,
		AllBooks = TotalCounts,
		AvailableBooks = AvailableCounts,
		AllBooksCounted = TotalCounts,
		LocalBooksCounted = AvailableCounts
	}
}
