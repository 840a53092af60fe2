/*
 * Metadata carrying a view URI for a contextual tab set.
 */
namespace Fb2Library
{
	public interface IContextualTabSetMetadata
	{
		string ViewUri { get; }
	}
}
