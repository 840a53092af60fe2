using Fb2Library.ObjectModel;

/// <summary>
/// Holds the prefix used for document identifiers.
/// </summary>
internal sealed class DocumentIdSettings
{
	#region Private fields

	private string documentIdPrefix;

	#endregion
	#region Constructors and Destructor

	/// <summary>
	/// Initializes a new instance of the <see cref="DocumentIdSettings"></see> class.
	/// </summary>
	public DocumentIdSettings()
	{
		// Default prefix. The setter stores any value unchanged, null included.
		documentIdPrefix = "_fb2_";
	}

	#endregion

	/// <summary>
	/// Gets or sets the prefix for document identifiers.
	/// </summary>
	public string DocumentIdPrefix
	{
		get
		{
			return documentIdPrefix;
		}
		set
		{
			documentIdPrefix = value;
		}
	}
}
