/*
 * An attribution entry that can return its license text.
 */
namespace Fb2Library
{
	public interface IAttributionItem
	{
		string GetLicenseText();
	}
}
