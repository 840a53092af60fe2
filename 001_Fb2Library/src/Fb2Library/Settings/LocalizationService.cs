using Fb2Library.Properties;

namespace Fb2Library.Settings
{
	/// <summary>
	/// The program's strings looked up by their resource name, in the culture the strings are shown in.
	/// </summary>
	internal static class LocalizationService
	{
		public static string GetString(string name)
		{
			return Strings.ResourceManager.GetString(name, Strings.Culture);
		}
	}
}
