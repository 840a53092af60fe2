using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;

namespace Fb2Library.EventBroker
{
	/// <summary>
	/// The shared aggregator. It keeps the synchronization context of the thread that built it
	/// (the UI thread when MEF creates it at start-up) for UIThread subscriptions.
	/// </summary>
	[Export(typeof(IEventAggregator))]
	public class EventAggregator : IEventAggregator
	{
		private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
		private readonly SynchronizationContext synchronizationContext = SynchronizationContext.Current;

		public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
		{
			lock (events)
			{
				EventBase existing;
				if (!events.TryGetValue(typeof(TEventType), out existing))
				{
					existing = new TEventType();
					existing.SynchronizationContext = synchronizationContext;
					events.Add(typeof(TEventType), existing);
				}
				return (TEventType)existing;
			}
		}
	}
}
