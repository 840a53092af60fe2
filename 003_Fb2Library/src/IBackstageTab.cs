/*
 * A backstage tab that exposes its content as a plain object.
 */
namespace Fb2Library
{
	public interface IBackstageTab
	{
		object Content { get; }
	}
}
