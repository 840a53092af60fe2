/*
 * Loads book cover images from the database on a dedicated task scheduler. The bytes are cached
 * per book id through weak references, so the garbage collector may drop cached images that
 * nothing else holds. OnImportsSatisfied creates the scheduler and the event subscriptions, so it
 * has to run before GetBookCoverpage. A book update evicts that book's entry, and a connection
 * string change empties the whole cache.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Fb2Library.Config;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Providers;
using Fb2Library.Services;
using System.Collections.Concurrent;
using Fb2Library.Docs;

[Export(typeof(IImageLoadingService))]
[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification="The task scheduler's max degree of parallelism is 1 and the task scheduler itself is only disposed when the service's ctor throws an exception which would preventd invocation of dtor.")]
sealed class ImageLoadingService : IImageLoadingService, IPartImportsSatisfiedNotification {
	private readonly IConfigManager _configManager;
	private readonly IConnectionProvider _connectionProvider;
	private readonly ConcurrentDictionary <int, WeakReference> _cache;
	private readonly IEventAggregator _eventAggregator;
	private TaskScheduler _taskScheduler;

	[ImportingConstructor]
	public ImageLoadingService(IConfigManager configManager, IConnectionProvider connectionProvider, IEventAggregator pubSubService) {
		_configManager = configManager;
		_connectionProvider = connectionProvider;
		_eventAggregator = pubSubService;
		_cache = new ConcurrentDictionary<Int32, WeakReference>();
	}
	
	#region IPartImportsSatisfiedNotification Members

	public void OnImportsSatisfied() {
		// The scheduler's concurrency limit is the MaxDegreeOfParallelism of the configured
		// options.
		var options = _configManager.CreateTaskParallelOptions(1);
		_taskScheduler = new TaskSchedulerFactory(
				TaskScheduler.Default, 
				options.MaxDegreeOfParallelism
			).CreateProxyScheduler();
		// Book updates are handled on the UI thread and connection changes on the publisher's
		// thread. The concurrent dictionary lets both run alongside loading tasks.
		_eventAggregator.GetEvent <BookUpdatedEvent>().Subscribe((ThreadOption.UIThread), HandleBookUpdated);
		_eventAggregator.GetEvent <ConnectionStringChangedEvent>().Subscribe((ThreadOption.PublisherThread), HandleConnectionStringChanged);

	}
	#endregion

	#region IImageLoadingService Members

	public Task <byte[]> GetBookCoverpage(LoadingPriority priority, int bookId) {
		return Task <byte[]>.Factory.StartNew(
				() => {
					// The check and the lookup are a single atomic call. The null-target check below also
					// handles an entry whose value was collected.
					WeakReference weakRefImage;
					if(_cache.TryGetValue(bookId, out weakRefImage) == true) {
						byte[] coverpageBinary = weakRefImage.Target as byte[];
						if(coverpageBinary != null) {
							return coverpageBinary;
						}
					}
					byte[] binary;
						// The database is queried only when there is no entry or its image was
						// collected; the DbManager is disposed right after the read.
						using(BLToolkit.Data.DbManager db = _connectionProvider.CreateDbManager(_connectionProvider.ConnectionString)) {
						binary = DbManager.DefaultManager.GetBookCoverpage(bookId, db.Connection);
					}
					WeakReference weakRef = new WeakReference(binary);
					// TryAdd leaves any entry already stored for this id as it is, and the freshly
					// read bytes are returned either way.
					_cache.TryAdd(bookId, weakRef);
					return binary;
				},
				System.Threading.CancellationToken.None,
				TaskCreationOptions.None,
				_taskScheduler
			);
	}
	#endregion

	private void HandleBookUpdated(BookUpdatedEventArgs eventArgs) {
		WeakReference weakReference;
		_cache.TryRemove(eventArgs.Book.BookId, out weakReference);
	}

	private void HandleConnectionStringChanged(EventArgs eventArgs) {
		_cache.Clear();
	}
}
