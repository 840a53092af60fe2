/*
 * Hands out an IConnectionProvider through its single CreateProvider method.
 */
using Fb2Library.Providers;

namespace Fb2Library.Data
{
	public interface IConnectionProviderFactory
	{
		IConnectionProvider CreateProvider();
	}
}
