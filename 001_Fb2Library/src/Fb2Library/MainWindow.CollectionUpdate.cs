using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Syndication;
using System.Threading;
using System.IO;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using System.Xml;
using BLToolkit.Data;
using Fb2Library.Dialogs;
using Fb2Library.Entities;
using Fb2Library.Import;
using Fb2Library.Providers;
using Fb2Library.ViewModels;
using SharpCompress.Archives;

namespace Fb2Library
{
	/// <summary>
	/// The update of an online collection: once a library is open, its collection's feed is read;
	/// the updates newer than the stored version are offered, then downloaded and indexed one
	/// after another, each bringing the collection to its version.
	/// </summary>
	public partial class MainWindow
	{
		private static string GetElementVersion(SyndicationItem item)
		{
			SyndicationElementExtension extension = item.ElementExtensions.FirstOrDefault(IsVersionExtension);
			return extension != null ? extension.GetObject<string>() : null;
		}

		/// <summary>
		/// Indexes a collection file (a zip holding the collection's XML) into the library behind
		/// provider: FictionBookImporter turns the XML into import commands, which run in batches,
		/// each batch in one transaction. Without options the open library's id is used. Returns
		/// the highest book id the file holds.
		/// </summary>
		private int ImportBookCollection(ITaskToken progress, IConnectionProvider provider, CreateDbOptions options, string fileName)
		{
			string databaseId = options != null ? options.DatabaseId : databaseSchemaManager.DatabaseId;
			using (IArchive archive = ArchiveFactory.OpenArchive(fileName))
			using (Stream stream = archive.Entries.First(entry => !entry.IsDirectory).OpenEntryStream())
			using (XmlTextReader reader = new XmlTextReader(stream))
			{
				var importer = new FictionBookImporter(reader, provider.CreateCommandFactory(), databaseId);
				var context = new ImportContext();
				context.cancellationSource = new CancellationTokenSource();
				context.taskMonitor = progress;
				context.connectionProvider2 = provider;
				context.importContext = importer.Context;
				progress.TaskCanceled += context.OnCancelRequested;
				context.actionBlock = new ActionBlock<AbstractImportCommand[]>(new Action<AbstractImportCommand[]>(context.ExecuteImportBatch));
				context.batchBlock = new BatchBlock<AbstractImportCommand>(1000);
				context.batchBlock.LinkTo(context.actionBlock);
				context.batchBlock.Completion.ContinueWith(context.CompleteActionBlock);

				foreach (AbstractImportCommand command in importer.EnumerateCommands())
				{
					if (context.cancellationSource.IsCancellationRequested)
					{
						break;
					}
					context.batchBlock.Post(command);
				}

				context.batchBlock.Complete();
				context.actionBlock.Completion.Wait();
				return importer.MaxBookId;
			}
		}

		private sealed partial class ReconnectState
		{
			internal sealed partial class MappingTableUpdater
			{
				/// <summary>
				/// Runs off the UI thread. Returns false when the open library has no collection
				/// feed or the feed lists no newer version; otherwise the offer is queued.
				/// </summary>
				public bool UpdateMappingTables()
				{
					MainWindow window = Parent.Window;
					CollectionInfo collection;
					using (var db = new DbManager(window.connectionProvider.DataProvider, window.connectionProvider.ConnectionString))
					{
						string databaseId = window.databaseSchemaManager.DatabaseId;
						collection = db.GetTable<CollectionInfo>().FirstOrDefault(x => x.DatabaseId == databaseId);
					}

					if (collection == null || string.IsNullOrEmpty(collection.UpdateUrl))
					{
						return false;
					}

					SyndicationFeed feed;
					using (XmlReader reader = XmlReader.Create(collection.UpdateUrl))
					{
						feed = SyndicationFeed.Load(reader);
					}

					// Updates are applied oldest first, each one building on the version before it.
					var filter = new VersionFilter { Owner = window, Collection = collection };
					var pendingHolder = new PendingHolder { PendingItems = new Queue<CollectionItem>() };
					foreach (IndexVersionPair<SyndicationItem, string> pair in feed.Items.Select(GetItemWithVersion).Where(filter.IsOlderThan).OrderBy(GetVersion, StringComparer.Ordinal))
					{
						SyndicationLink link = GetItem(pair).Links.FirstOrDefault(HasRelationshipType);
						if (link != null)
						{
							pendingHolder.PendingItems.Enqueue(new CollectionItem { Version = pair.Version, ItemUri = link.GetAbsoluteUri(), ItemLength = link.Length });
						}
					}

					if (pendingHolder.PendingItems.Count == 0)
					{
						return false;
					}

					var dialog = new TaskDialog();
					dialog.Title = Properties.Resources.WindowTitle;
					dialog.Header = Properties.Strings.MainWindow_UpdateAvailableHeader;
					dialog.Content = Properties.Strings.MainWindow_UpdateAvailableText;
					dialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Information);
					dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Yes));
					dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.No));

					var state = new MappingUpdateState { PendingHolder = pendingHolder, Context = this, SchemaState = SchemaHolder, Owner = Parent };
					state.DialogTask = window.ShowDialogAsync(dialog);
					state.DialogTask.ContinueWith(state.OnDialogClosed, Scheduler);
					return true;
				}

				internal sealed partial class MappingUpdateState
				{
					/// <summary>
					/// Yes starts the download of the pending updates; the progress dialog stays
					/// up until the last one is indexed.
					/// </summary>
					public void OnDialogClosed(Task<TaskDialogResult> task)
					{
						if (task.Status != TaskStatus.RanToCompletion || task.Result.StandardButton != TaskDialogButtons.Yes)
						{
							return;
						}

						var job = new CollectionDownloadJob();
						job.Host = Owner.Window;
						job.Events = Owner.Aggregator;
						job.PendingDownloads = PendingHolder.PendingItems;
						job.BatchCount = job.PendingDownloads.Count;
						job.CancellationSource = new CancellationTokenSource();
						job.BeginProgress();
						job.ProgressToken.TaskCanceled += job.OnCancelRequested;
						job.DownloadItem(job.PendingDownloads.Dequeue());
						job.ShowProgress();
					}
				}
			}
		}

		private sealed partial class CollectionDownloadJob
		{
			internal sealed partial class DownloadItemState
			{
				/// <summary>
				/// Indexes the downloaded file into the open library; its commands bring the
				/// collection to the item's version, and the job's total to its last book.
				/// </summary>
				public void OnDownloaded(Task<string> task)
				{
					ITaskToken indexTask = Progress.BeginTask(Properties.Strings.UpdateCollectionProgressMonitor_CheckForUpdates, 100, 50);
					Owner.TotalBooks = Math.Max(Owner.TotalBooks, Owner.Host.ImportBookCollection(indexTask, Owner.Host.connectionProvider, null, task.Result));
				}

				/// <summary>
				/// Goes on with the next update; a failed or cancelled one ends the job, since the
				/// later updates build on it.
				/// </summary>
				public void OnProcessed(Task task)
				{
					Progress.EndTask();
					if (task.Status == TaskStatus.RanToCompletion && Owner.PendingDownloads.Count > 0 && !Owner.CancellationSource.IsCancellationRequested)
					{
						Owner.DownloadItem(Owner.PendingDownloads.Dequeue());
						return;
					}

					Owner.Host.Dispatcher.BeginInvoke(new Action<Task>(Owner.OnImportFinished), task);
				}
			}
		}
	}
}
