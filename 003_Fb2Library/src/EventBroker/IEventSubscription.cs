using System;

namespace Fb2Library.EventBroker
{
	/// <summary>
	/// One subscription; GetExecutionStrategy returns null once the subscriber is gone.
	/// </summary>
	public interface IEventSubscription
	{
		SubscriptionToken SubscriptionToken { get; set; }

		Action<object[]> GetExecutionStrategy();
	}
}
