/*
 * Fluent steps that write a job's start time and repeat interval directly onto the Job. From
 * returns the schedule so that Once or Every.Hours can follow it.
 */
using System;

namespace Fb2Library.Scheduling
{
	/// <summary>
	/// Fluent schedule of a <see cref="Job"/>.
	/// </summary>
	public class JobSchedule
	{
		private readonly Job job;

		public JobSchedule(Job job)
		{
			this.job = job;
		}

		public JobSchedule From(DateTime start)
		{
			this.job.NextExecution = start;
			return this;
		}

		public void Once()
		{
			// A null Interval is what makes the Scheduler finish the job after a single run.
			this.job.Interval = null;
		}

		public JobInterval Every
		{
			get { return new JobInterval(this.job); }
		}
	}

	public class JobInterval
	{
		private readonly Job job;

		internal JobInterval(Job job)
		{
			this.job = job;
		}

		public Job Hours(int hours)
		{
			this.job.Interval = TimeSpan.FromHours(hours);
			return this.job;
		}
	}
}
