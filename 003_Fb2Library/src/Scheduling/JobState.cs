/*
 * Names the four states a scheduled job can be in.
 */
namespace Fb2Library.Scheduling
{
	public enum JobState
	{
		Active, Paused, Finished, Canceled
	}
}
