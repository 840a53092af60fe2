using System;

namespace Fb2Library.EventBroker
{
	/// <summary>
	/// An event with a payload of type TPayload. Subscribers are held weakly unless
	/// keepSubscriberReferenceAlive is set.
	/// </summary>
	public class CompositePresentationEvent<TPayload> : EventBase
	{
		public SubscriptionToken Subscribe(Action<TPayload> action)
		{
			return Subscribe(ThreadOption.PublisherThread, false, action);
		}

		public SubscriptionToken Subscribe(ThreadOption threadOption, Action<TPayload> action)
		{
			return Subscribe(threadOption, false, action);
		}

		public virtual SubscriptionToken Subscribe(ThreadOption threadOption, bool keepSubscriberReferenceAlive, Action<TPayload> action)
		{
			DelegateReference actionReference = new DelegateReference(action, keepSubscriberReferenceAlive);
			EventSubscription<TPayload> subscription;
			switch (threadOption)
			{
				case ThreadOption.BackgroundThread:
					subscription = new BackgroundEventSubscription<TPayload>(actionReference);
					break;
				case ThreadOption.UIThread:
					// Without a UI thread's context (no dispatcher) the subscriber is called on
					// the publisher's thread.
					subscription = SynchronizationContext != null
						? new DispatcherEventSubscription<TPayload>(actionReference, SynchronizationContext)
						: new EventSubscription<TPayload>(actionReference);
					break;
				default:
					subscription = new EventSubscription<TPayload>(actionReference);
					break;
			}
			return InternalSubscribe(subscription);
		}

		public virtual void Publish(TPayload payload)
		{
			InternalPublish(payload);
		}
	}
}
