using System.Threading.Tasks;

/// <summary>
/// Makes schedulers that run their tasks on an underlying scheduler, at most the given number at a time.
/// </summary>
internal sealed class TaskSchedulerFactory
{
	private readonly ConcurrentExclusiveSchedulerPair schedulerPair;

	public TaskSchedulerFactory(TaskScheduler scheduler, int maxDegreeOfParallelism)
	{
		schedulerPair = new ConcurrentExclusiveSchedulerPair(scheduler, maxDegreeOfParallelism);
	}

	public TaskScheduler CreateProxyScheduler()
	{
		return schedulerPair.ConcurrentScheduler;
	}
}
