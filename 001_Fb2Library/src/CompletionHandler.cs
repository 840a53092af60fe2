using System;
using System.Diagnostics;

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

	public void Dispose()
	{
		Stop();
	}
}
