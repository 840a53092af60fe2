namespace Fb2Library
{
	/// <summary>
	/// Addresses the program names.
	/// </summary>
	internal static class Constants
	{
		/// <summary>
		/// The program's website, opened where an update gives no download address.
		/// </summary>
		public const string ApplicationWebsite = "http://fb2library.com/";
	}
}
