using System.ComponentModel.Composition;
using Fb2Library.Modularity;

namespace Fb2Library.Credits
{
	/// <summary>
	/// The credits module. App names it in its catalogs and the module manager loads it with the
	/// others; nothing in the program says what else it held, so it adds no parts.
	/// </summary>
	[ModuleExport(typeof(CreditsModule), FriendlyName = "Credits")]
	public class CreditsModule : IModule
	{
		public void Initialize()
		{
		}
	}
}
