namespace Fb2Library.Services
{
	/// <summary>
	/// The storage of a library whose books are files under its mount point (work mode 1).
	/// </summary>
	public interface IFileSystemStorage : IStorageService
	{
	}
}
