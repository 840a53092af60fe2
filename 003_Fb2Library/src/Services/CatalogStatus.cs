/*
 * Lists the states a search catalog can be in.
 */
namespace Fb2Library.Services
{
	public enum CatalogStatus
	{
		/// <summary>
		/// Unknown and Done are aliases for Idle, so all three share the value zero and compare
		/// equal.
		/// </summary>
		Idle, Paused, FullCrawl, IncrementalCrawl, ProcessingNotifications, Unknown = Idle, Done = Idle
	}
}
