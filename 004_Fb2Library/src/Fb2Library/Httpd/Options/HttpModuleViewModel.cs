/*
 * Exposes an HTTP server module to a bound view: whether it is running, whether the last start or
 * stop attempt failed, and commands to start and stop it. Running state is read straight from the
 * module. The module's IsStartedChanged event drives both the IsStarted notification and the
 * commands' CanExecuteChanged. Start and Stop catch exceptions, record the failure in two flags
 * and then announce both flags.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Fb2Library.Httpd.Options
{
	public class HttpModuleViewModel : INotifyPropertyChanged
	{
		private readonly IHttpdModule httpdModule;

		private readonly ICommand startServerCommand;
		private readonly ICommand stopServerCommand;

		/// <summary>
		/// Each flag reflects only the most recent attempt, because starting clears the stop flag
		/// and stopping clears the start flag.
		/// </summary>
		private bool isStartFailed;
		private bool isStopFailed;

		public event PropertyChangedEventHandler PropertyChanged;

		public HttpModuleViewModel(IHttpdModule httpdModule)
		{
			if (httpdModule == null)
			{
				throw new ArgumentNullException("httpdModule");
			}

			this.httpdModule = httpdModule;

			// IsStarted has no backing field, so this event is the only way bindings learn that
			// the server state changed.
			this.httpdModule.IsStartedChanged += OnIsStartedChanged;

			this.startServerCommand = new StartServerCommand(this, httpdModule);
			this.stopServerCommand = new StopServerCommand(this, httpdModule);
		}

		private void OnIsStartedChanged(object sender, EventArgs e)
		{
			this.OnPropertyChanged("IsStarted");
		}

		public bool IsStarted
		{
			get { return this.httpdModule.IsStarted; }
		}

		public bool IsStartFailed
		{
			get { return this.isStartFailed; }
		}

		public bool IsStopFailed
		{
			get { return this.isStopFailed; }
		}

		public ICommand StartCommand
		{
			get { return this.startServerCommand; }
		}

		public ICommand StopCommand
		{
			get { return this.stopServerCommand; }
		}

		public void Start()
		{
			try
			{
				// Cleared before the call, so a stop failure is no longer shown once a start is
				// attempted, whether or not the start succeeds.
				this.isStopFailed = false;

				this.httpdModule.Start();

				// Reached only when Start returns normally; any exception skips this line and sets
				// the flag in the catch instead.
				this.isStartFailed = false;
			}
			catch(Exception)
			{
				this.isStartFailed = true;
			}

			// Either flag may have changed, so both are announced even when only one value
			// differs.
			this.OnPropertyChanged("IsStartFailed");
			this.OnPropertyChanged("IsStopFailed");
		}

		public void Stop()
		{
			try
			{
				this.isStartFailed = false;
				
				this.httpdModule.Stop();

				this.isStopFailed = false;
			}
			catch (Exception)
			{
				this.isStopFailed = true;
			}

			this.OnPropertyChanged("IsStartFailed");
			this.OnPropertyChanged("IsStopFailed");
		}

		protected void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#region Nested type: ServerCommandBase

		/// <summary>
		/// Shared ICommand plumbing. Each command asks the module for CanExecute and re-raises the
		/// module's IsStartedChanged as CanExecuteChanged, so bound buttons enable and disable when
		/// the server state flips.
		/// </summary>
		private abstract class ServerCommandBase : ICommand
		{
			private readonly IHttpdModule module;

			protected ServerCommandBase(IHttpdModule module)
			{
				this.module = module;
				module.IsStartedChanged += OnIsStartedChanged;
			}

			#region ICommand Members

			public event EventHandler CanExecuteChanged;

			public void Execute(object parameter)
			{
				Execute(module);
			}

			public bool CanExecute(object parameter)
			{
				return CanExecute(module);
			}

			#endregion

			private void OnIsStartedChanged(object sender, EventArgs e)
			{
				OnCanExecuteChanged();
			}

			private void OnCanExecuteChanged()
			{
				if (CanExecuteChanged != null)
					CanExecuteChanged(this, EventArgs.Empty);
			}

			protected abstract void Execute(IHttpdModule module);

			protected abstract bool CanExecute(IHttpdModule module);
		}

		#endregion

		#region Nested type: StartServerCommand

		private sealed class StartServerCommand : ServerCommandBase
		{
			private readonly HttpModuleViewModel owner;

			public StartServerCommand(HttpModuleViewModel owner, IHttpdModule module) : base(module)
			{
				this.owner = owner;
			}

			protected override void Execute(IHttpdModule module)
			{
				owner.Start();
			}

			protected override bool CanExecute(IHttpdModule module)
			{
				// Enabled only while the server is stopped; StopServerCommand applies the opposite
				// test.
				return !module.IsStarted;
			}
		}

		#endregion

		#region Nested type: StopServerCommand

		private sealed class StopServerCommand : ServerCommandBase
		{
			private readonly HttpModuleViewModel owner;

			public StopServerCommand(HttpModuleViewModel owner, IHttpdModule module) : base(module)
			{
				this.owner = owner;
			}

			protected override void Execute(IHttpdModule module)
			{
				owner.Stop();
			}

			protected override bool CanExecute(IHttpdModule module)
			{
				return module.IsStarted;
			}
		}

		#endregion
	}
}
