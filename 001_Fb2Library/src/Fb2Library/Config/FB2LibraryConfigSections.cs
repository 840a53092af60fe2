namespace Fb2Library.Config
{
	/// <summary>
	/// Names the program's configuration sections are stored under.
	/// </summary>
	public static class FB2LibraryConfigSections
	{
		public const string Network = NetworkConfigSection.Name;

		public const string MimeTypes = "MimeTypesSection";
	}
}
