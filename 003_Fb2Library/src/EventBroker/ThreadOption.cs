namespace Fb2Library.EventBroker
{
	/// <summary>
	/// Where a subscriber is called. Publisher and Background are the shorter names some callers
	/// use for the same options.
	/// </summary>
	public enum ThreadOption
	{
		PublisherThread,
		UIThread,
		BackgroundThread,
		Publisher = PublisherThread,
		Background = BackgroundThread
	}
}
