/*
 * Gives the last time a book was accessed in a reader, with optional position and length.
 */
using System;

namespace Fb2Library.Services
{
	public interface IBookReaderInfo
	{
		DateTime LastAccessTime { get; }

		int? Position { get; }
		int? Length { get; }
	}
}
