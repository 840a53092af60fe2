/*
 * Gives the working folder paths for bad, temporary, source, duplicate and old files.
 */
namespace Fb2Library.Services
{
	public interface IFoldersManager
	{
		string BadPath { get; }
		string TempPath { get; }
		string SourcesPath { get; }
		string DupesPath { get; }
		string OldPath { get; }
	}
}
