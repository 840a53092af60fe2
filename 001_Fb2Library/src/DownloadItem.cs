using System;
using System.ComponentModel;
using System.Net;
using Fb2Library.Entities;
using Fb2Library.Services;

/// <summary>
/// One book in a <see cref="DownloadTaskToken"/>: its address, size, bytes still to come and
/// status. Size, Remaining and DownloadStatus announce a change before and after it, so the token
/// keeps its totals and its queue in step.
/// </summary>
internal sealed class DownloadItem : AbstractTaskToken, IDownloadQueueItem, INotifyPropertyChanging
{
	private readonly BookInfo book;
	private readonly Uri uri;
	private long size;
	private long remaining;
	private DownloadQueueItemStatus downloadStatus;

	public event PropertyChangingEventHandler PropertyChanging;

	public DownloadItem(BookInfo book)
	{
		this.book = book;
		this.uri = new Uri(book.FilePath);
	}

	public BookInfo Book
	{
		get { return book; }
	}

	public Uri Uri
	{
		get { return uri; }
	}

	public WebExceptionStatus ErrorCode { get; set; }

	public string ErrorText { get; set; }

	public long Size
	{
		get { return size; }
		set { SetValue("Size", ref size, value); }
	}

	public long Remaining
	{
		get { return remaining; }
		set { SetValue("Remaining", ref remaining, value); }
	}

	public DownloadQueueItemStatus DownloadStatus
	{
		get { return downloadStatus; }
		set { SetValue("DownloadStatus", ref downloadStatus, value); }
	}

	private void SetValue<T>(string propertyName, ref T field, T value)
	{
		PropertyChangingEventHandler handler = PropertyChanging;
		if (handler != null)
		{
			handler(this, new PropertyChangingEventArgs(propertyName));
		}
		field = value;
		NotifyPropertyChanged(propertyName);
	}

	public override void Step(int work)
	{
	}

	public override void ReportProgress(double progress)
	{
	}

	public override void EndTask()
	{
		OnTaskCompleted();
	}
}
