/*
 * SubmitJob gives each job a one-shot Timer whose callback runs Execute. After each run, Schedule
 * re-arms the same timer or removes it. The timers and jobs dictionaries share their keys and are
 * touched only under the lock on timers. RemoveTimer drops both entries and disposes the timer. A
 * job moves from Active to Canceled through CancelJob, or to Finished once it has no interval or
 * passes its ExpirationTime.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Fb2Library.Scheduling
{
	/// <summary>
	/// Runs submitted jobs on pool threads at the times their schedules name, each on its own timer.
	/// </summary>
	public class Scheduler
	{
		private readonly Dictionary<Guid, Timer> timers = new Dictionary<Guid, Timer>();
		private readonly Dictionary<Guid, Job> jobs = new Dictionary<Guid, Job>();

		public void SubmitJob(Job job, Action<Job> callback)
		{
			lock (this.timers)
			{
				// Resubmitting the same JobId disposes the old timer first, so the Adds below do
				// not throw on the duplicate key.
				this.RemoveTimer(job.JobId);
				job.State = JobState.Active;
				Timer timer = new Timer(state => this.Execute(job, callback));
				this.timers.Add(job.JobId, timer);
				this.jobs.Add(job.JobId, job);
				this.Schedule(job, timer);
			}
		}

		public void CancelJob(Guid jobId)
		{
			lock (this.timers)
			{
				Job job;
				if (this.jobs.TryGetValue(jobId, out job))
				{
					this.RemoveTimer(jobId);
					job.State = JobState.Canceled;
				}
			}
		}

		private void Execute(Job job, Action<Job> callback)
		{
			Timer timer;
			lock (this.timers)
			{
				if (!this.timers.TryGetValue(job.JobId, out timer) || job.State != JobState.Active)
				{
					return;
				}
			}
			// The callback runs outside the lock, so a long job does not block SubmitJob or
			// CancelJob.
			DateTime started = DateTime.Now;
			callback(job);
			lock (this.timers)
			{
				// A job cancelled or submitted again while it ran keeps the state that gave it.
				Timer current;
				if (!this.timers.TryGetValue(job.JobId, out current) || current != timer)
				{
					return;
				}
				if (!job.Interval.HasValue)
				{
					this.RemoveTimer(job.JobId);
					job.State = JobState.Finished;
					return;
				}
				// Example with a 2 h interval, NextExecution 10:00 and a run that started at
				// 10:05: KeepFixedTimes gives 12:00, RescheduleNextExecution gives 12:05, and the
				// third strategy also moves ExpirationTime 5 minutes later.
				switch (job.ReschedulingStrategy)
				{
					case ReschedulingStrategy.KeepFixedTimes:
						job.NextExecution = job.NextExecution + job.Interval.Value;
						break;
					case ReschedulingStrategy.RescheduleNextExecution:
						job.NextExecution = started + job.Interval.Value;
						break;
					case ReschedulingStrategy.RescheduleNextExecutionAndExpirationTime:
						if (job.ExpirationTime.HasValue)
						{
							job.ExpirationTime = job.ExpirationTime.Value + (started - job.NextExecution);
						}
						job.NextExecution = started + job.Interval.Value;
						break;
				}
				this.Schedule(job, timer);
			}
		}

		private void Schedule(Job job, Timer timer)
		{
			if (job.ExpirationTime.HasValue && job.NextExecution > job.ExpirationTime.Value)
			{
				this.RemoveTimer(job.JobId);
				job.State = JobState.Finished;
				return;
			}
			TimeSpan dueTime = job.NextExecution - DateTime.Now;
			// A due time already past fires at once. The infinite period keeps each timer one-shot
			// until Execute re-arms it.
			timer.Change(dueTime > TimeSpan.Zero ? dueTime : TimeSpan.Zero, Timeout.InfiniteTimeSpan);
		}

		private void RemoveTimer(Guid jobId)
		{
			Timer timer;
			if (this.timers.TryGetValue(jobId, out timer))
			{
				this.timers.Remove(jobId);
				this.jobs.Remove(jobId);
				timer.Dispose();
			}
		}
	}
}
