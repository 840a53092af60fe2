namespace Fb2Library.Services
{
	/// <summary>
	/// The storage of a library that only indexes books kept outside it, in the collection's own
	/// files and archives (work mode 2).
	/// </summary>
	public interface IExternalStorage : IStorageService
	{
	}
}
