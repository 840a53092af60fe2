namespace Fb2Library.Providers
{
	public interface IDatabaseInfoProvider
	{
		string DatabaseId { get; }

		bool IsReadOnly { get; }
		/// <summary>
		/// IsCompatibilityMode is a flag alongside read-only, embedded and Unicode.
		/// </summary>
		bool IsCompatibilityMode { get; }
		bool IsEmbedded { get; }
		bool IsUnicode { get; }
		int WorkMode { get; }
		string MountPoint { get; }

		/// <summary>
		/// The open library's schema: its version and the features that version has.
		/// </summary>
		SchemaVersion SchemaVersion { get; }
	}
}
