/*
 * A parsed file-name template. ApplyPattern fills a pattern from an IFictionBook, and HasValue
 * tests that book.
 */
using Fb2Library.ObjectModel;

namespace Fb2Library
{
	public interface IFileNamePattern
	{
		string Template { get; }

		void Parse(string template);

		string ApplyPattern(string pattern, IFictionBook fictionBook);

		bool HasValue(IFictionBook fictionBook);
	}
}
