/*
 * Reports progress through a tree of tokens. BeginTask creates a SubTaskToken that turns its own
 * work units into ticks of its parent by calling parent.Step, so progress rolls up the chain.
 * Cancellation flows down: setting IsTaskCanceled raises TaskCanceled, which each child subscribed
 * to in its constructor. Dispose ends the task through EndTask.
 */
using System;
using System.ComponentModel;

namespace Fb2Library.Services
{
	/// <summary>
	/// Base of the task tokens: cancellation, the current operation and the completion event.
	/// </summary>
	public abstract class AbstractTaskToken : ITaskToken
	{
		private bool isTaskCanceled;
		private string currentOperation;
		private double completeRatio;

		public event PropertyChangedEventHandler PropertyChanged;

		public event EventHandler TaskCompleted;

		public event EventHandler<EventArgs> TaskCanceled;

		public virtual bool CancellationPending
		{
			get { return isTaskCanceled; }
		}

		/// <summary>
		/// Setting it to true raises TaskCanceled once.
		/// </summary>
		public bool IsTaskCanceled
		{
			get { return isTaskCanceled; }
			set
			{
				if (isTaskCanceled == value)
					return;
				isTaskCanceled = value;
				NotifyPropertyChanged("IsTaskCanceled");
				if (value)
				{
					OnTaskCanceled();
				}
			}
		}

		public string CurrentOperation
		{
			get { return currentOperation; }
			set
			{
				currentOperation = value;
				NotifyPropertyChanged("CurrentOperation");
			}
		}

		public double CompleteRatio
		{
			get { return completeRatio; }
			set
			{
				completeRatio = value;
				// Takes a ratio from 0 to 1 and hands ReportProgress a percentage; for example,
				// 0.25 becomes 25.
				ReportProgress(value * 100d);
			}
		}

		public abstract void Step(int work);

		public abstract void ReportProgress(double progress);

		public abstract void EndTask();

		public virtual ITaskToken BeginTask(object header, int totalWork, int tickCount)
		{
			// The constructor takes tickCount before totalWork, the reverse of this method's
			// parameter order.
			return new SubTaskToken(this, header, tickCount, totalWork);
		}

		public void Cancel()
		{
			IsTaskCanceled = true;
		}

		public void Dispose()
		{
			EndTask();
		}

		protected void NotifyPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		protected void OnTaskCompleted()
		{
			EventHandler handler = TaskCompleted;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		protected void OnTaskCanceled()
		{
			EventHandler<EventArgs> handler = TaskCanceled;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// A part of a parent task: its totalWork units fill tickCount units of the parent, and
		/// cancelling the parent cancels it. A <see cref="ProgressHeaderBase"/> header follows it.
		/// </summary>
		public class SubTaskToken : AbstractTaskToken, IProgessStatus
		{
			private readonly AbstractTaskToken parent;
			private readonly object header;
			private readonly int tickCount;
			private readonly int totalWork;
			private int workDone;
			private int ticksPassed;
			private bool isCompleted;
			private readonly DateTime timeStartedUtc = DateTime.UtcNow;

			public SubTaskToken(AbstractTaskToken parent, object header, int tickCount, int totalWork)
			{
				this.parent = parent;
				this.header = header;
				this.tickCount = tickCount;
				this.totalWork = totalWork;
				// Cancelling the parent raises this token's TaskCanceled, so grandchildren hear it
				// too. This token's own IsTaskCanceled stays false, which is why
				// CancellationPending also asks the parent.
				parent.TaskCanceled += (sender, e) => OnTaskCanceled();
				ProgressHeaderBase progressHeader = header as ProgressHeaderBase;
				if (progressHeader != null)
				{
					progressHeader.Entity = this;
				}
			}

			public int TotalWork
			{
				get { return totalWork; }
			}

			public int ProgressValue
			{
				get { return workDone; }
			}

			public double Progress
			{
				get { return totalWork > 0 ? (double)workDone / totalWork * 100d : 0d; }
			}

			public TimeSpan TimeElapsed
			{
				get { return DateTime.UtcNow - timeStartedUtc; }
			}

			public object Header
			{
				get { return header; }
			}

			public override bool CancellationPending
			{
				// A child reports cancellation when either it or any ancestor was cancelled, since
				// each parent checks its own parent in turn.
				get { return base.CancellationPending || parent.CancellationPending; }
			}

			public override void Step(int work)
			{
				workDone += work;
				// Ticks come from the cumulative work, capped at totalWork. For example, with
				// totalWork 200 and tickCount 10, Step(50) then Step(30) gives workDone 80 and
				// 80*10/200 = 4 ticks. The long product keeps the multiplication from overflowing
				// int, and a totalWork of 0 passes no ticks.
				PassTicks(totalWork > 0 ? (int)((long)Math.Min(workDone, totalWork) * tickCount / totalWork) : 0);
				NotifyPropertyChanged("ProgressValue");
				NotifyPropertyChanged("Progress");
			}

			public override void ReportProgress(double progress)
			{
				// The progress is a percentage. workDone is overwritten rather than added to, and
				// ticks are capped at tickCount while workDone is not.
				workDone = (int)(totalWork * progress / 100d);
				PassTicks((int)(tickCount * Math.Min(progress, 100d) / 100d));
				NotifyPropertyChanged("ProgressValue");
				NotifyPropertyChanged("Progress");
			}

			/// <summary>
			/// Gives the parent whatever is left of tickCount.
			/// </summary>
			public override void EndTask()
			{
				// The flag makes a second EndTask or Dispose do nothing, so TaskCompleted fires
				// only once.
				if (isCompleted)
					return;
				isCompleted = true;
				PassTicks(tickCount);
				OnTaskCompleted();
			}

			private void PassTicks(int ticks)
			{
				// Only forward moves reach the parent, so it never gets a negative step, and
				// reporting the same level again adds nothing.
				if (ticks > ticksPassed)
				{
					parent.Step(ticks - ticksPassed);
					ticksPassed = ticks;
				}
			}
		}
	}
}
