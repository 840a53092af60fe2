/*
 * Exception messages looked up by name in the assembly's MessageResources resource set, each read
 * in the current UI culture at the moment the property is called, so a culture change applies to
 * the next read.
 */
using System.Globalization;
using System.Resources;

namespace Fb2Library.Resources
{
	/// <summary>
	/// Messages of the exceptions the program throws, from MessageResources.resx.
	/// </summary>
	internal static class MessageResources
	{
		/// <summary>
		/// Created once, when the class is first used; GetString returns null for a name the
		/// resource set lacks.
		/// </summary>
		private static readonly ResourceManager resourceManager = new ResourceManager("Fb2Library.Resources.MessageResources", typeof(MessageResources).Assembly);

		internal static string CannotListChildFiles
		{
			get { return resourceManager.GetString("CannotListChildFiles", CultureInfo.CurrentUICulture); }
		}

		internal static string NotInitialized
		{
			get { return resourceManager.GetString("NotInitialized", CultureInfo.CurrentUICulture); }
		}

		internal static string ReaderNotOnElement
		{
			get { return resourceManager.GetString("ReaderNotOnElement", CultureInfo.CurrentUICulture); }
		}
	}
}
