/*
 * Names three strategies for keeping or moving a job's next execution and expiration times.
 */
namespace Fb2Library.Scheduling
{
	public enum ReschedulingStrategy
	{
		KeepFixedTimes,
		RescheduleNextExecution,
		RescheduleNextExecutionAndExpirationTime
	}
}
