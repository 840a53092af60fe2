namespace Fb2Library.Services
{
	public interface IMimeDatabase
	{
		/// <summary>
		/// GetFileType looks up a type by file name, and GetMimeType looks it up by name.
		/// </summary>
		IMimeType GetFileType(string filename);
		IMimeType GetMimeType(string name);
	}
	
	/// <summary>
	/// A MIME type is split into MediaType and SubType. It also carries extension, alias and
	/// subclass lists.
	/// </summary>
	public interface IMimeType
	{
		string Name { get; }
		
		string MediaType { get; }
		string SubType { get; }

		string Description { get; }
		
		System.Collections.Generic.IList<string> Extensions { get; }
		string DefaultExtension { get; }

		string SubClass { get; }
		System.Collections.Generic.IList<string> Aliases { get; }
		System.Collections.Generic.IList<string> SubClasses { get; }

		/// <summary>
		/// A type whose stored file is saved as it is, rather than as a document written from the
		/// library's metadata.
		/// </summary>
		bool Preferable { get; }
	}
}
