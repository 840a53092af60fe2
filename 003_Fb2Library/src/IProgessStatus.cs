/*
 * Read-only progress figures: total work, current value, a double progress and the elapsed time.
 */
using System;

namespace Fb2Library
{
	public interface IProgessStatus
	{
		int TotalWork { get; }
		int ProgressValue { get; }
		double Progress { get; }
		TimeSpan TimeElapsed { get; }
	}
}
