/*
 * Turns a subscriber held by a DelegateReference into the action that EventBase runs on each
 * publish. The three classes differ only in where InvokeAction runs the subscriber: inline on the
 * publisher's thread, as a thread-pool task, or posted to a synchronization context.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Fb2Library.EventBroker
{
	/// <summary>
	/// Calls the subscriber on the publisher's thread.
	/// </summary>
	public class EventSubscription<TPayload> : IEventSubscription
	{
		private readonly DelegateReference actionReference;

		internal EventSubscription(DelegateReference actionReference)
		{
			this.actionReference = actionReference;
		}

		public SubscriptionToken SubscriptionToken { get; set; }

		public Action<object[]> GetExecutionStrategy()
		{
			Action<TPayload> action = (Action<TPayload>)actionReference.Target;
			// A null result tells EventBase that the subscriber was collected, so EventBase drops
			// this subscription.
			if (action == null)
				return null;
			// Only the first argument is the payload. A missing or null one becomes
			// default(TPayload), for example 0 for an int payload.
			return arguments => InvokeAction(action, arguments != null && arguments.Length > 0 && arguments[0] != null ? (TPayload)arguments[0] : default(TPayload));
		}

		public virtual void InvokeAction(Action<TPayload> action, TPayload argument)
		{
			action(argument);
		}
	}

	/// <summary>
	/// Calls the subscriber on a thread-pool thread.
	/// </summary>
	public class BackgroundEventSubscription<TPayload> : EventSubscription<TPayload>
	{
		internal BackgroundEventSubscription(DelegateReference actionReference)
			: base(actionReference)
		{
		}

		public override void InvokeAction(Action<TPayload> action, TPayload argument)
		{
			// The publisher does not wait for the subscriber, and an exception thrown by the
			// subscriber is not thrown to the publisher.
			Task.Factory.StartNew(() => action(argument));
		}
	}

	/// <summary>
	/// Posts the call to the UI thread's synchronization context.
	/// </summary>
	public class DispatcherEventSubscription<TPayload> : EventSubscription<TPayload>
	{
		private readonly SynchronizationContext context;

		internal DispatcherEventSubscription(DelegateReference actionReference, SynchronizationContext context)
			: base(actionReference)
		{
			this.context = context;
		}

		public override void InvokeAction(Action<TPayload> action, TPayload argument)
		{
			context.Post(o => action((TPayload)o), argument);
		}
	}
}
