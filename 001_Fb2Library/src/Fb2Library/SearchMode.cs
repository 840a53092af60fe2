namespace Fb2Library
{
	/// <summary>
	/// When SearchControl raises StartSearch: after a pause in typing (Instant), or only on request (Delayed).
	/// </summary>
	public enum SearchMode
	{
		Instant,
		Delayed
	}
}
