using System;

namespace Fb2Library.Scheduling
{
	/// <summary>
	/// A unit of work for the <see cref="Scheduler"/>: when it runs first, how often it repeats and
	/// until when.
	/// </summary>
	public class Job
	{
		private readonly Guid jobId;

		public Job()
		{
			this.jobId = Guid.NewGuid();
			this.ReschedulingStrategy = ReschedulingStrategy.RescheduleNextExecution;
		}

		public Guid JobId
		{
			get { return this.jobId; }
		}

		/// <summary>
		/// Sets the schedule: <c>job.Run.From(start).Once()</c> or <c>job.Run.From(start).Every.Hours(n)</c>.
		/// </summary>
		public JobSchedule Run
		{
			get { return new JobSchedule(this); }
		}

		public JobState State { get; internal set; }

		public DateTime NextExecution { get; internal set; }

		/// <summary>
		/// Null for a job that runs once.
		/// </summary>
		public TimeSpan? Interval { get; internal set; }

		public DateTime? ExpirationTime { get; set; }

		public ReschedulingStrategy ReschedulingStrategy { get; set; }
	}
}
