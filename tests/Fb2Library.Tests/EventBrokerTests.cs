/*
 * Tests the event aggregator as MEF composes it. Each test builds a fresh aggregator under a
 * chosen synchronization context. It then subscribes, publishes and checks which subscribers run,
 * on which thread and how often. The tests cover each thread option, posting to the captured
 * context, removing a subscription by token, and weak subscribers that the garbage collector has
 * reclaimed.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.Runtime.CompilerServices;
using System.Threading;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Xunit;

namespace Fb2Library.Tests
{
    public class EventBrokerTests
    {
        // The aggregator as App gets it: MEF hands on the one exported instance, built on a
        // thread whose synchronization context is the given one (the UI thread's in the program).
        private static IEventAggregator ComposeAggregator(SynchronizationContext uiContext)
        {
            // The current context is set before the container builds the aggregator, so it is the
            // one the aggregator is made under. It is put back in finally so the calling thread is
            // left as it was, even if composition throws.
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(uiContext);
            try
            {
                var container = new CompositionContainer(new TypeCatalog(typeof(EventAggregator)));
                return container.GetExportedValue<IEventAggregator>();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        [Theory]
        [InlineData(ThreadOption.PublisherThread, true)]
        [InlineData(ThreadOption.BackgroundThread, false)]
        // No dispatcher here: UIThread subscribers are called on the publisher's thread.
        [InlineData(ThreadOption.UIThread, true)]
        public void PublishedEventReachesSubscriberOnEachThreadOption(ThreadOption option, bool onPublisherThread)
        {
            // A null context stands for a thread with no dispatcher.
            IEventAggregator aggregator = ComposeAggregator(null);
            var received = new ManualResetEventSlim();
            string propertyName = null;
            int subscriberThread = 0;
            aggregator.GetEvent<ConfigurationChangedEvent>().Subscribe(option, true, e =>
            {
                propertyName = e.PropertyName;
                subscriberThread = Thread.CurrentThread.ManagedThreadId;
                received.Set();
            });

            aggregator.GetEvent<ConfigurationChangedEvent>().Publish(new ConfigurationChangedEventArgs("updates.UpdateChannel"));

            // The wait is bounded, so a background delivery that never comes fails the test
            // instead of hanging it.
            Assert.True(received.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal("updates.UpdateChannel", propertyName);
            // The thread ids are compared. PublisherThread and UIThread (no context here) should
            // match the test thread; BackgroundThread should not.
            Assert.Equal(onPublisherThread, subscriberThread == Thread.CurrentThread.ManagedThreadId);
        }

        /// <summary>
        /// Counts posts and runs each callback at once, on the posting thread, so the counts can be
        /// checked straight after Publish.
        /// </summary>
        private sealed class RecordingContext : SynchronizationContext
        {
            public int Posts;

            public override void Post(SendOrPostCallback d, object state)
            {
                Posts++;
                d(state);
            }
        }

        [Fact]
        public void UIThreadSubscriberIsPostedToTheContextTheAggregatorWasBuiltOn()
        {
            var context = new RecordingContext();
            IEventAggregator aggregator = ComposeAggregator(context);
            int calls = 0;
            aggregator.GetEvent<ScreenOrientationChangedEvent>().Subscribe(ThreadOption.UIThread, true, e => calls++);
            // This second subscriber is not posted, so two calls should give one post: only the
            // UIThread subscriber goes through the context.
            aggregator.GetEvent<ScreenOrientationChangedEvent>().Subscribe(ThreadOption.Publisher, true, e => calls++);

            aggregator.GetEvent<ScreenOrientationChangedEvent>().Publish(new ScreenOrientationChangedEventArgs(ScreenOrientation.Vertical));

            Assert.Equal(2, calls);
            Assert.Equal(1, context.Posts);
        }

        [Fact]
        public void SubscriberWhoseTokenWasRemovedGetsNothing()
        {
            IEventAggregator aggregator = ComposeAggregator(null);
            int removedCalls = 0, keptCalls = 0;
            ViewClosedEvent viewClosed = aggregator.GetEvent<ViewClosedEvent>();
            SubscriptionToken token = viewClosed.Subscribe(ThreadOption.PublisherThread, true, e => removedCalls++);
            viewClosed.Subscribe(ThreadOption.PublisherThread, true, e => keptCalls++);

            // As MainWindow does it, through the base class.
            ((EventBase)viewClosed).Unsubscribe(token);
            // Publishing after removal should reach only the kept subscriber: 0 calls for the
            // removed one, 1 for the kept one, and the token no longer found.
            viewClosed.Publish(new ViewClosedEventArgs(new Uri("/Fb2Reader.xaml", UriKind.Relative)));

            Assert.Equal(0, removedCalls);
            Assert.Equal(1, keptCalls);
            Assert.False(viewClosed.Contains(token));
        }

        private sealed class Subscriber
        {
            /// <summary>
            /// The count is static because no reference to any Subscriber instance is kept to read
            /// it from.
            /// </summary>
            public static int Calls;

            public void OnConnectionStringChanged(EventArgs e)
            {
                Calls++;
            }
        }

        // The subscriber is made on another thread, so no stack slot of this one keeps it.
        private static void SubscribeFromAnotherThread(ConnectionStringChangedEvent changed, bool keepAlive)
        {
            // Join makes sure the subscription exists before the caller forces a collection.
            var thread = new Thread(() => changed.Subscribe(ThreadOption.PublisherThread, keepAlive, new Subscriber().OnConnectionStringChanged));
            thread.Start();
            thread.Join();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Collect()
        {
            // Several collections with finalizers waited for in between, so the unreferenced
            // subscriber is reclaimed before the next Publish.
            for (int i = 0; i < 3; i++)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        [Fact]
        public void WeakSubscriberThatWasCollectedGetsNothingWhileAKeptOneStillDoes()
        {
            IEventAggregator aggregator = ComposeAggregator(null);
            ConnectionStringChangedEvent changed = aggregator.GetEvent<ConnectionStringChangedEvent>();
            // The static counter is reset, since it outlives any one run.
            Subscriber.Calls = 0;
            SubscribeFromAnotherThread(changed, false);
            Collect();

            changed.Publish(EventArgs.Empty);
            // With keepAlive false the only subscriber was collected, so nothing is called.
            Assert.Equal(0, Subscriber.Calls);

            SubscribeFromAnotherThread(changed, true);
            Collect();

            changed.Publish(EventArgs.Empty);
            // Exactly 1 means the kept subscriber ran and the collected weak one still added
            // nothing.
            Assert.Equal(1, Subscriber.Calls);
        }
    }
}
