/*
 * Bit flags choosing which book fields to update, combined with bitwise or.
 */
using System;

namespace Fb2Library.Services
{
	[Flags]
	public enum UpdateBookFields
	{
		BookTitle = 1,
		Authors = 1 << 1,
		Genres = 1 << 2,
		Sequences = 1 << 3,
		Annotation = 1 << 4,
		Coverpage = 1 << 5,
		UpdateDate = 1 << 6,
		
		/// <summary>
		/// All is 127, because the seven bits from BookTitle (1) through UpdateDate (64) are set.
		/// </summary>
		All = (1 << 7) - 1
	}
}
