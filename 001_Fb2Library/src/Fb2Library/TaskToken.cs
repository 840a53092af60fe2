using System;
using System.Collections.Concurrent;
using System.Reactive.Linq;

using Fb2Library.Services;

namespace Fb2Library
{
	/// <summary>
	/// Представляет класс, используемый для отслеживания выполнения определённой
	/// задачи и предоставления информации для графического интерфейса.
	/// </summary>
	public class TaskToken : AbstractTaskToken, IProgessStatus
	{
		private readonly String m_taskName;
		private int m_totalWork;
		private int m_workCount;
		private double m_progress;
		private readonly Boolean m_isCancelable;
		private readonly DateTime m_timeStartedUtc;
		private DateTime m_prevTimeStampUtc;
		private double? m_averageMillisecondsPerStep;
		private TimeSpan m_estimatedTimeLeft;
		private Boolean m_isCompleted;
		private readonly ConcurrentStack<ITaskToken> m_taskStack;

		public TaskToken(String taskName, Int32 totalWork, Boolean isCancelable) {
			m_taskName = taskName;
			m_totalWork = totalWork;
			m_isCancelable = isCancelable;
			m_taskStack = new ConcurrentStack<ITaskToken>();
			m_prevTimeStampUtc = DateTime.UtcNow;
			m_timeStartedUtc = m_prevTimeStampUtc;
			// Ticks every second on a timer thread, so TimeElapsed change events arrive off the
			// caller's thread; the sequence ends at the first tick after EndTask or a pending
			// cancellation.
			Observable.Interval(TimeSpan.FromSeconds(1.0d))
				.TakeWhile(a => !m_isCompleted && !CancellationPending)
					.Subscribe(a => NotifyPropertyChanged("TimeElapsed"));
		}
		
		/// <summary>
		/// Получает описание текущей задачи.
		/// </summary>
		public String TaskName
		{
			get { return m_taskName; }
		}

		/// <summary>
		/// Получает объём работы, выполняемой в рамках данной задачи.
		/// </summary>
		public Int32 TotalWork
		{
			get { return m_totalWork; }
		}

		/// <summary>
		/// Получает значение, обозначающее, поддерживается ли прерывание
		/// данной задачи.
		/// </summary>
		public bool IsCancelable
		{
			get { return m_isCancelable; }
		}

		/// <summary>
		/// Получает значение, обозначающее, необходимо ли отображать индикатор
		/// выполнения задачи.
		/// </summary>
		public Boolean IsNotIndeterminate
		{
			get { return m_totalWork > 0; }
		}

		/// <summary>
		/// Получает количество разделов выполняемой работы, которые были
		/// успешно выполнены на текущий момент.
		/// </summary>
		public Int32 ProgressValue
		{
			get { return m_workCount; }
		}

		/// <summary>
		/// Получает процент выполнения текущей задачи.
		/// </summary>
		public double Progress
		{
			get { return m_progress; }
		}

		/// <summary>
		/// Holds the time-left estimate, not time elapsed; zero until the first Step or
		/// ReportProgress.
		/// </summary>
		public TimeSpan EstimatedTimeElapsed
		{
			get { return m_estimatedTimeLeft; }
		}

		public TimeSpan TimeElapsed
		{
			get { return DateTime.UtcNow - m_timeStartedUtc; }
		}

		/// <summary>
		/// Получает значение, обозначающее, закончилась ли выполняемая в рамках
		/// данного объекта работа.
		/// </summary>
		public bool IsCompleted
		{
			get { return m_isCompleted; }
		}

		public ITaskToken ActiveSubTask
		{
			get
			{
				ITaskToken item;
				return m_taskStack.TryPeek(out item) ? item : null;
			}
		}

		private void CalculateTimeRemaining()
		{
			DateTime currentDateTime = DateTime.UtcNow;
			TimeSpan timeSpan = currentDateTime - this.m_prevTimeStampUtc;
			m_prevTimeStampUtc = currentDateTime;
			// Exponential moving average of the gap between calls, in ticks, with weight 0.03279
			// for the new gap. Example: average 1000, gap 2000 gives 1000 + 0.03279 × 1000 =
			// 1032.79. The first call takes the gap as is.
			Double timeMilliseconds = (m_averageMillisecondsPerStep ??
				timeSpan.Ticks) + 0.03279 * (timeSpan.Ticks - (m_averageMillisecondsPerStep ?? timeSpan.Ticks));
			this.m_averageMillisecondsPerStep = new double?(timeMilliseconds);
			// Ticks per step times the work still left; 1032.79 with 50 units left is about 51,640
			// ticks, roughly 5.2 ms.
			this.m_estimatedTimeLeft = new TimeSpan((long)(timeMilliseconds * (this.m_totalWork - this.m_workCount)));
		}

		/// <summary>
		/// Добавляет указанное количество проделанной работы в рамках текущей задачи.
		/// Если разработчик приложения решил не использовать данный класс для
		/// отображения текущей информации о выполнении длительных задач в графическом
		/// интерфейсе, то он может переопределить данный метод, чтобы предоставить
		/// соответствующую реализацию для обновления информации о выполнении длительных
		/// задач.
		/// </summary>
		/// <param name="work">Значение шага, добавляемое к количеству
		/// выполненной работы.</param>
		public override void Step(int work)
		{
			this.m_workCount += work;
			// With no total, Progress keeps its old value.
			if (this.m_totalWork > 0)
			{
				this.m_progress = (double)this.m_workCount / this.m_totalWork * 100d;
			}
			this.CalculateTimeRemaining();
			NotifyPropertyChanged("Progress");
			NotifyPropertyChanged("IsNotIndeterminate");
			NotifyPropertyChanged("TimeElapsed");
		}

		/// <summary>
		/// Указывает, какая часть выполняемой работы была успешно завершена в рамках
		/// текущей задачи. Если разработчик приложения решил не использовать данный
		/// класс для отображения текущей информации о выполнении длительных задач в
		/// графическом интерфейсе, то он может переопределить данный метод, чтобы
		/// предоставить соответствующую реализацию для обновления информации о
		/// выполнении длительных задач.
		/// </summary>
		/// <param name="progress">Процент выполнения задачи.</param>
		public override void ReportProgress(double progress)
		{
			this.m_progress = progress;
			// Truncates: a total of 200 at 37.5 percent gives 75, and 37.9 percent also gives 75.
			this.m_workCount = (Int32)(this.m_totalWork * progress / 100d);
			CalculateTimeRemaining();
			NotifyPropertyChanged("Progress");
			NotifyPropertyChanged("IsNotIndeterminate");
			NotifyPropertyChanged("TimeElapsed");
		}

		/// <summary>
		/// Указывает, что выполняемая в рамках текущей задачи работа окончена.
		/// Если разработчик приложения решил не использовать данный класс для
		/// отображения текущей информации о выполнении длительных задач в
		/// графическом интерфейсе, то он может переопределить данный метод, чтобы
		/// предоставить соответствующую реализацию для обновления информации о
		/// выполнении длительных задач.
		/// </summary>
		public override void EndTask()
		{
			m_isCompleted = true;
			OnTaskCompleted();
		}

		public override ITaskToken BeginTask(object header, int totalWork, int tickCount)
		{
			// From the first sub-task on, the parent counts in percent: 30 of 120 becomes 25 of
			// 100, rounding down. m_progress is left as it was.
			if ((m_totalWork > 0) && (m_totalWork != 100))
			{
				m_workCount = m_workCount * 100 / m_totalWork;
				m_totalWork = 100;
				NotifyPropertyChanged("Progress");
				NotifyPropertyChanged("TotalWork");
			}
			var header1 = header as String;
			if (header1 != null)
			{
				header = new TaskHeader(header1);
			}
			ITaskToken newTaskToken = new AbstractTaskToken.SubTaskToken(this, header, tickCount, totalWork);
			newTaskToken.TaskCompleted += OnSubtaskCompleted;
			// The latest sub-task sits on top and becomes ActiveSubTask.
			m_taskStack.Push(newTaskToken);
			NotifyPropertyChanged("ActiveSubTask");
			return newTaskToken;
		}

		private void OnSubtaskCompleted(object sender, System.EventArgs e)
		{
			ITaskToken taskToken;
			// Pops the top token whatever the sender, so the stack matches only when sub-tasks end
			// in reverse order of BeginTask.
			if (m_taskStack.TryPop(out taskToken))
			{
				NotifyPropertyChanged("ActiveSubTask");
			}
		}
	}
}
