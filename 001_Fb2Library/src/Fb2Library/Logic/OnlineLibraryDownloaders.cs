namespace Fb2Library.Logic
{
	/// <summary>
	/// The Flibusta downloader's settings: the section FlibustaOnlineLibrary reads its mirrors from.
	/// </summary>
	public static class FlibustaDownloader
	{
		public const string SectionName = "FlibustaOnlineLibrary";
	}

	/// <summary>
	/// The lib.rus.ec downloader's settings: the section OnlineLibraryBase reads its mirrors from.
	/// </summary>
	public static class LibRusEcDownloader
	{
		public const string SectionName = "DefaultOnlineLibrary";
	}
}
