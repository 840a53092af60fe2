using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Fb2Library.Entities;
using Fb2Library.Services;

/// <summary>
/// Tracks one book download and aggregates size, remaining bytes and speed over every item in the
/// token.
/// </summary>
internal sealed class DownloadTaskToken : AbstractTaskToken, IDownloadToken
{
    private readonly DownloadManager _owner;
    /// <summary>
    /// Holds every item given to the token; the Add and Remove handler keeps the totals and the
    /// pending queue in step with it.
    /// </summary>
    private readonly ObservableCollection<IDownloadQueueItem> _predownloadedItems;
    /// <summary>
    /// Holds only items whose status is Waiting; CurrentItem reads its last entry.
    /// </summary>
    private readonly ObservableCollection<IDownloadQueueItem> _downloadQueue;

    private int _completed;
    private long totalsize;
    private long totalremaining;
    private DateTime _startTime;
    private double? _average;
    private TimeSpan _eta;
    private DateTime? _lastUpdate;
    private double _averageSpeed;

    public DownloadTaskToken(DownloadManager owner, BookInfo book)
    {
        _owner = owner;
        // The pending queue stands before the first Add, whose handler queues the waiting book.
        _downloadQueue = new ObservableCollection<IDownloadQueueItem>();
        _downloadQueue.CollectionChanged += downloadQueue_CollectionChanged;

        _predownloadedItems = new ObservableCollection<IDownloadQueueItem>();
        // The handler is attached before the first Add, so the initial book's size and remaining
        // bytes reach the totals.
        _predownloadedItems.CollectionChanged += DownloadQueue_CollectionChanged;
        _predownloadedItems.Add(new DownloadItem(book));
    }

    private void downloadQueue_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // The first queue change fixes the reference time used for speed; later changes never move
        // it.
        if (!_lastUpdate.HasValue)
        {
            _lastUpdate = DateTime.UtcNow;
        }

        NotifyPropertyChanged("CurrentItem");
    }

    /// <summary>
    /// Handles the CollectionChanged event of the _predownloadedItems control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
    private void DownloadQueue_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                // Every item must be a DownloadItem; any other IDownloadQueueItem makes this cast
                // throw.
                foreach (DownloadItem item in e.NewItems)
                {
                    item.PropertyChanging += item_PropertyChanging;
                    item.PropertyChanged += item_PropertyChanged;

                    // Totals hold the sum over items, so removal below must subtract the same
                    // values.
                    totalsize += item.Size;
                    totalremaining += item.Remaining;

                    if (item.DownloadStatus == DownloadQueueItemStatus.Waiting)
                    {
                        _downloadQueue.Add(item);
                    }
                }
                break;
            case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                foreach (DownloadItem item in e.OldItems)
                {
                    item.PropertyChanging -= item_PropertyChanging;
                    item.PropertyChanged -= item_PropertyChanged;

                    totalsize -= item.Size;
                    totalremaining -= item.Remaining;

                    // An item leaves the pending queue only if it is still pending when removed.
                    if (item.DownloadStatus == DownloadQueueItemStatus.Waiting)
                    {
                        _downloadQueue.Remove(item);
                    }

                }
                break;
        }
    }

    /// <summary>
    /// Handles the PropertyChanged event of the item control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
    private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        var item = sender as DownloadItem;
        if (item == null)
        {
            return;
        }
        switch (e.PropertyName)
        {
            // PropertyChanging already took the old Size off, so adding the new one keeps the
            // total as the sum of current sizes.
            case "Size":
                totalsize += item.Size;
                NotifyPropertyChanged("TotalSize");
                NotifyPropertyChanged("Progress");
                break;

            case "Remaining":
                totalremaining += item.Remaining;
                DateTime now = DateTime.UtcNow;
                // Speed is bytes done since the first queue change, not since the last update, so
                // this yields a mean rate over the whole download.
                double timediff = (now - (_lastUpdate ?? DateTime.UtcNow)).TotalSeconds;
                // A zero interval would divide by zero, so the speed counts as 0 then.
                double currentspeed = !DoubleComparison.IsZero(timediff) ? (totalsize - totalremaining) / timediff : 0.0;
                // Exponential moving average with weight 0.03279: from 100 with a new reading of
                // 200, it moves to about 103.3.
                _averageSpeed += 0.03279 * (currentspeed - _averageSpeed);
                NotifyPropertyChanged("Remaining");
                NotifyPropertyChanged("Progress");
                NotifyPropertyChanged("AverageSpeed");
                break;

            case "DownloadStatus":
                // Paired with PropertyChanging: the item leaves the pending queue before the
                // change and is added again if the new status is still pending.
                if (item.DownloadStatus == DownloadQueueItemStatus.Waiting)
                {
                    _downloadQueue.Add(item);
                }
                break;

        }
    }

    /// <summary>
    /// Handles the PropertyChanging event of the item control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.ComponentModel.PropertyChangingEventArgs"/> instance containing the event data.</param>
    private void item_PropertyChanging(object sender, PropertyChangingEventArgs e)
    {
        var item = sender as DownloadItem;
        if (item == null)
        {
            return;
        }

        switch (e.PropertyName)
        {
            case "Size":
                // Takes the old value off before the change; the matching PropertyChanged adds the
                // new value back.
                totalsize -= item.Size;
                break;

            case "Remaining":
                totalremaining -= item.Remaining;
                break;

            case "DownloadStatus":
                if (item.DownloadStatus == DownloadQueueItemStatus.Waiting)
                {
                    _downloadQueue.Remove(item);
                }
                break;
        }
    }

    #region IDownloadToken Members

    /// <summary>
    /// Gets the download queue.
    /// </summary>
    /// <value>The download queue.</value>
    public IList<IDownloadQueueItem> DownloadQueue
    {
        // Exposes the full item list; adding or removing here updates the totals through the
        // collection handler.
        get { return _predownloadedItems; }
    }

    /// <summary>
    /// Gets the current item.
    /// </summary>
    /// <value>The current item.</value>
    public IDownloadQueueItem CurrentItem
    {
        get
        {
            // So, this is last item at the download queue.
            return _downloadQueue.LastOrDefault();
        }
    }

    /// <summary>
    /// Gets the total size.
    /// </summary>
    /// <value>The total size.</value>
    public long TotalSize
    {
        get
        {
            return totalsize;
        }
    }

    /// <summary>
    /// Gets the remaining.
    /// </summary>
    /// <value>The remaining.</value>
    public long Remaining
    {
        get
        {
            return totalremaining;
        }
    }

    /// <summary>
    /// Gets the progress.
    /// </summary>
    /// <value>The progress.</value>
    public long Progress
    {
        get
        {
            // Bytes received so far: with TotalSize 1000 and Remaining 250 this is 750.
            return totalsize - totalremaining;
        }
    }

    /// <summary>
    /// Gets the average speed.
    /// </summary>
    /// <value>The average speed.</value>
    public double AverageSpeed
    {
        get
        {
            return _averageSpeed;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance has error.
    /// </summary>
    /// <value><c>true</c> if this instance has error; otherwise, <c>false</c>.</value>
    public bool HasError
    {
        get
        {
            return _predownloadedItems.Any(i => i.DownloadStatus == DownloadQueueItemStatus.Error);
        }
    }

    #endregion

    /// <summary>
    /// Called when a task has stepped.
    /// </summary>
    /// <param name="steps">The steps.</param>
    public override void Step(int steps)
    {
        // Each step adds to the count of finished items used for the ETA below.
        _completed += steps;
        DateTime now = DateTime.UtcNow;
        // Time since the previous step; on the first call _startTime still holds its default, so
        // this interval is very large.
        TimeSpan todiff = now - _startTime;
        _startTime = now;
        double ticks = todiff.Ticks;
        // On the first call the average starts at the current interval, then smooths with the same
        // 0.03279 weight as the speed.
        double average = _average.GetValueOrDefault(ticks) + 0.03279 * (ticks - _average.GetValueOrDefault(ticks));
        _average = average;

        double timediff = (DateTime.UtcNow - (_lastUpdate ?? DateTime.UtcNow)).TotalSeconds;
        double currentspeed = !DoubleComparison.IsZero(timediff) ? (totalsize - totalremaining) / timediff : 0.0;
        _averageSpeed += 0.03279 * (currentspeed - _averageSpeed);

        // ETA is the mean tick length per step times the items not yet finished; it goes negative
        // if steps exceed the item count.
        _eta = new TimeSpan((long)(average * (_predownloadedItems.Count - _completed)));
    }

    /// <summary>
    /// Called when a task wants to report progress.
    /// </summary>
    /// <param name="progress">The progress.</param>
    public override void ReportProgress(double progress)
    {
    }

    /// <summary>
    /// Ends the task.
    /// </summary>
    public override void EndTask()
    {
        OnTaskCompleted();
    }
}
