using System.Threading.Tasks;

namespace Fb2Library.Services
{
	public enum LoadingPriority { Low, High, IndividualBook }

	public interface IImageLoadingService
	{
		/// <summary>
		/// Priority is Low, High, or IndividualBook for one book's cover asked for on its own.
		/// </summary>
		Task<byte[]> GetBookCoverpage(LoadingPriority priority, int bookid);
	}
}
