using System.Threading.Tasks;

namespace Fb2Library.Services
{
	public enum LoadingPriority { Low, High }

	public interface IImageLoadingService
	{
		/// <summary>
		/// Priority is either Low or High.
		/// </summary>
		Task<byte[]> GetBookCoverpage(LoadingPriority priority, int bookid);
	}
}
