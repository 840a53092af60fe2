using System;
using System.Diagnostics;
using Fb2Library;
using Fb2Library.Dialogs;

/// <summary>
/// Times a background job: started when the job is started, stopped (or disposed) when its completion has been handled.
/// </summary>
internal sealed class CompletionHandler : IDisposable
{
	private readonly Stopwatch stopwatch = Stopwatch.StartNew();

	public void Stop()
	{
		stopwatch.Stop();
	}

	/// <summary>
	/// Shows the failure the job ended with.
	/// </summary>
	public void ShowExceptionDialog(Exception exception)
	{
		Stop();
		var dialog = new TaskDialog();
		dialog.Title = ApplicationInfo.Instance.Title;
		dialog.Header = exception.Message;
		dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Close));
		dialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Error);
		dialog.Show();
	}

	public void Dispose()
	{
		Stop();
	}
}
