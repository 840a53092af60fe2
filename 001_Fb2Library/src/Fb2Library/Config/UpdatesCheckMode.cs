namespace Fb2Library.Config
{
	/// <summary>
	/// When the program looks for updates: once at every start, or every CheckFrequency hours.
	/// </summary>
	public enum UpdatesCheckMode
	{
		CheckEveryStart,
		Interval
	}
}
