/*
 * Looks up a configuration element either by key or by integer position.
 */
namespace Fb2Library.Config
{
	public interface IConfigurationElementCollection<TKey, TValue>
	{
		TValue this[TKey key] { get; }
		TValue this[int index] { get; }
	}
}
