using System.Diagnostics;

/// <summary>
/// Times a background job: started when the job is started, stopped when its completion has been handled.
/// </summary>
internal sealed class CompletionHandler
{
	private readonly Stopwatch stopwatch = Stopwatch.StartNew();

	public void Stop()
	{
		stopwatch.Stop();
	}
}
