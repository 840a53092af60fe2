namespace Fb2Library.EventBroker
{
	/// <summary>
	/// Hands out one instance of each event type.
	/// </summary>
	public interface IEventAggregator
	{
		TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
	}
}
