/*
 * Registers a file as a temporary file, or looks one up by file name.
 */
namespace Fb2Library.Services
{
	public interface ITempFileManager
	{
		ITempFile RegisterFile(string filename);
		ITempFile GetTempFile(string filename);
	}
}
