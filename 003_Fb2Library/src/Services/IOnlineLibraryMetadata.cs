/*
 * Export metadata naming the host URI linked to an online library handler.
 */
using System.ComponentModel.Composition;

namespace Fb2Library.Services
{
	public interface IOnlineLibraryMetadata
	{
		string HostUri { get; }
	}
}
