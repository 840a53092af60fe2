using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Fb2Library.EventBroker
{
	/// <summary>
	/// Keeps the subscriptions of one event. Subscriptions whose subscriber was collected are
	/// dropped on the next publish.
	/// </summary>
	public abstract class EventBase
	{
		private readonly List<IEventSubscription> subscriptions = new List<IEventSubscription>();

		/// <summary>
		/// The UI thread's context; null when the event was not created by an aggregator on a
		/// thread that has one.
		/// </summary>
		public SynchronizationContext SynchronizationContext { get; set; }

		protected ICollection<IEventSubscription> Subscriptions
		{
			get { return subscriptions; }
		}

		protected virtual SubscriptionToken InternalSubscribe(IEventSubscription eventSubscription)
		{
			eventSubscription.SubscriptionToken = new SubscriptionToken();
			lock (subscriptions)
			{
				subscriptions.Add(eventSubscription);
			}
			return eventSubscription.SubscriptionToken;
		}

		protected virtual void InternalPublish(params object[] arguments)
		{
			foreach (Action<object[]> executionStrategy in PruneAndReturnStrategies())
			{
				executionStrategy(arguments);
			}
		}

		public virtual void Unsubscribe(SubscriptionToken token)
		{
			lock (subscriptions)
			{
				IEventSubscription subscription = subscriptions.FirstOrDefault(evt => evt.SubscriptionToken.Equals(token));
				if (subscription != null)
				{
					subscriptions.Remove(subscription);
				}
			}
		}

		public virtual bool Contains(SubscriptionToken token)
		{
			lock (subscriptions)
			{
				return subscriptions.Any(evt => evt.SubscriptionToken.Equals(token));
			}
		}

		private List<Action<object[]>> PruneAndReturnStrategies()
		{
			List<Action<object[]>> returnList = new List<Action<object[]>>();
			lock (subscriptions)
			{
				for (int i = subscriptions.Count - 1; i >= 0; i--)
				{
					Action<object[]> listItem = subscriptions[i].GetExecutionStrategy();
					if (listItem == null)
					{
						subscriptions.RemoveAt(i);
					}
					else
					{
						returnList.Add(listItem);
					}
				}
			}
			returnList.Reverse();
			return returnList;
		}
	}
}
