/*
 * Parses a file name pattern, then builds a file name from that pattern and a book's metadata.
 */
using System.ComponentModel;
using Fb2Library.ObjectModel;

namespace Fb2Library.Services
{
	public interface INameCreationService
	{
		[Localizable(false)]
		IFileNamePattern Parse(string pattern);
		
		string CreateFileName(IFileNamePattern pattern, IFictionBook fictionBook);
	}
}
