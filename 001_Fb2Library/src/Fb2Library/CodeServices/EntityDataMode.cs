namespace Fb2Library.CodeServices
{
	/// <summary>
	/// The library's work mode (its header's WorkMode, FileSystemMode) in which the process log's
	/// source files may not be moved: an index-only library keeps its books where the import found
	/// them, so a source file is the library's own file.
	/// </summary>
	internal static class EntityDataMode
	{
		public const int Delete = (int)FileSystemMode.Archive;
	}
}
