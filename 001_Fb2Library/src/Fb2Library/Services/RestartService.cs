using System.ComponentModel.Composition;

namespace Fb2Library.Services
{
	/// <summary>
	/// The restart service the archive scan command imports; the command holds it and calls nothing
	/// on it, so it carries no members.
	/// </summary>
	[Export(typeof(RestartService))]
	internal sealed class RestartService
	{
	}
}
