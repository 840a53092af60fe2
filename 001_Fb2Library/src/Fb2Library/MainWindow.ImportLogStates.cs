/*
 * Two one-shot handlers for the navigated event. When the page reached is the import view, each
 * fills that view and loads its entries on a background worker. Each handler unsubscribes itself
 * in a finally after the first navigation it sees, whichever page that is. The nested state
 * classes carry the handler's settings, coordinator and view to the worker callbacks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel.Syndication;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using System.Windows;
using System.Windows.Navigation;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Config;
using Fb2Library.Data;
using Fb2Library.Data.Migrations;
using Fb2Library.Dialogs;
using Fb2Library.Entities;
using Fb2Library.Events;
using Fb2Library.EventBroker;
using Fb2Library.Import;
using Fb2Library.Providers;
using Fb2Library.Services;
using Fb2Library.ViewModels;
using Fb2Library.Views;
using Task = System.Threading.Tasks.Task;

namespace Fb2Library
{
	public partial class MainWindow
	{
		private sealed partial class ImportLogNavigationState
		{
			/// <summary>
			/// Supplies the view's ImportTools (its Item) and AllowAddFiles (through its Owner),
			/// and is handed to both nested states.
			/// </summary>
			public ImportLogState Settings2;
			public NavigatedEvent NavigatedEventSource;
			/// <summary>
			/// Holds one token, read at index 0 in the finally, so it must be filled before the
			/// first navigation arrives.
			/// </summary>
			public SubscriptionToken[] SubscriptionTokens;

			/// <summary>
			/// Fires only once: the finally unsubscribes even when the page is not an ImportView,
			/// so navigating elsewhere first ends the wait and the view is never filled.
			/// </summary>
			public void OnImportViewNavigated(NavigatedEventArgs eventArgs)
			{
				try
				{
					var viewState = new ImportViewState();
					viewState.Owner = this;
					viewState.Settings3 = Settings2;
					viewState.View = eventArgs.Page as ImportView;

					if (viewState.View != null)
					{
						var workerState = new ImportWorkerState();
						workerState.ViewState = viewState;
						workerState.Owner = this;
						workerState.Settings4 = Settings2;
						// Each navigation gets a fresh CompletionHandler, kept with the worker
						// state for the completion callback.
						workerState.Tools = new CompletionHandler();

						viewState.View.ImportTools = Settings2.Item;
						viewState.View.AllowAddFiles = Settings2.Owner.AllowAddFiles;

						// A new worker per navigation; CollectEntries runs off the UI thread, and
						// OnEntriesLoaded runs once it has finished.
						var worker = new BackgroundWorker();
						worker.DoWork += new DoWorkEventHandler(viewState.CollectEntries);
						worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(workerState.OnEntriesLoaded);
						worker.RunWorkerAsync();
					}
				}
				finally
				{
					((EventBase)NavigatedEventSource).Unsubscribe(SubscriptionTokens[0]);
				}
			}

			internal sealed partial class ImportViewState
			{
				public ImportLogNavigationState Owner;
				public ImportLogState Settings3;
				public ImportView View;
			}

			internal sealed partial class ImportWorkerState
			{
				public ImportViewState ViewState;
				public ImportLogNavigationState Owner;
				public ImportLogState Settings4;
				public CompletionHandler Tools;
			}
		}

		private sealed partial class ImportNavigationHandler
		{
			/// <summary>
			/// Its Primary is where LoadEntries fetches the import entries; the same coordinator is
			/// handed to the worker context.
			/// </summary>
			public DbCommandState Coordinator;
			public NavigatedEvent NavigatedEventSource;
			/// <summary>
			/// Written by LoadEntries on the worker thread, so it stays null until that has run.
			/// </summary>
			public IEnumerable<ImportEntry> Entries;
			/// <summary>
			/// Shared and started here; the completion handler is attached just before the start,
			/// so it sees this run's result.
			/// </summary>
			public BackgroundWorker Worker;
			public SubscriptionToken[] SubscriptionTokens;

			public void LoadEntries(object sender, DoWorkEventArgs e)
			{
				Entries = Coordinator.Primary.GetImportEntries();
			}

			/// <summary>
			/// Follows the same one-shot rule, unsubscribing after the first navigation whatever
			/// the page.
			/// </summary>
			public void OnImportNavigated(NavigatedEventArgs eventArgs)
			{
				try
				{
					var viewHolder = new ImportViewHolder();
					viewHolder.View = eventArgs.Page as ImportView;

					if (viewHolder.View != null)
					{
						var context = new ImportWorkerContext();
						context.ViewHolder = viewHolder;
						context.Parent = this;
						context.Coordinator = Coordinator;
						context.Tools = new CompletionHandler();

						// Set before the worker starts, so the view shows as busy while entries
						// load.
						viewHolder.View.IsRunning = true;

						Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(context.OnEntriesLoaded);
						Worker.RunWorkerAsync();
					}
				}
				finally
				{
					((EventBase)NavigatedEventSource).Unsubscribe(SubscriptionTokens[0]);
				}
			}

			internal sealed class ImportViewHolder
			{
				public ImportView View;
			}

			internal sealed partial class ImportWorkerContext
			{
				public ImportViewHolder ViewHolder;
				public ImportNavigationHandler Parent;
				public DbCommandState Coordinator;
				public CompletionHandler Tools;
			}
		}

	}
}
