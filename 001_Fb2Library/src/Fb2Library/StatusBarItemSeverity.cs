namespace Fb2Library
{
	/// <summary>
	/// How the status bar shows its text: plain, or as a warning.
	/// </summary>
	public enum StatusBarItemSeverity
	{
		None,
		Warning
	}
}
