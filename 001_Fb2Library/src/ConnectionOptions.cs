namespace Fb2Library
{
	/// <summary>
	/// How a library is being opened: from the user's open command, or as the database a running
	/// job (creation, download) has just made.
	/// </summary>
	internal enum ConnectionOptions
	{
		Default,
		OpenDatabase
	}
}
