/*
 * Read-only title and homepage strings for an attribution.
 */
namespace Fb2Library
{
	public interface IAttributionMetadata
	{
		string Title { get; }
		string Homepage { get; }
	}
}
