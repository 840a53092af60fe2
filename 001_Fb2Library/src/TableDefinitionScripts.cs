namespace Squirrel.Data.Firebird
{
	/// <summary>
	/// Tables a Firebird library gets when they are missing: CONFIGURATION holds key/value pairs
	/// such as the library's JournalId.
	/// </summary>
	internal static class TableDefinitionScripts
	{
		public const string ConfigTable = "CREATE TABLE CONFIGURATION (CONFIG_KEY VARCHAR(64) NOT NULL PRIMARY KEY, CONFIG_VALUE VARCHAR(1024))";
	}
}
