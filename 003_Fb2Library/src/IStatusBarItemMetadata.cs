/*
 * Metadata listing the view URIs a status bar item is tied to.
 */
namespace Fb2Library
{
	public interface IStatusBarItemMetadata
	{
		string[] ViewUri { get; }
	}
}
