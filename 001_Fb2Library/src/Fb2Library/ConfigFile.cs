using Fb2Library.Config;

namespace Fb2Library
{
	/// <summary>
	/// Names of the configuration sections the main window reads.
	/// </summary>
	internal static class ConfigFile
	{
		public const string GeneralSectionName = GeneralConfigSection.SectionName;
		public const string MainWindowSectionName = "MainWindow";
		public const string ConfirmationsSectionName = "Confirmations";
		/// <summary>
		/// The name the import options page keeps the section under.
		/// </summary>
		public const string ImportsSectionName = "ImportsConfig";
	}
}
