/*
 * Deletes a book collection once the user confirms in a dialog, then removes its folder from the
 * tree and announces the removal. The command accepts only a BookCollectionFolderViewModel and
 * runs only when the database schema reports a collection table. On confirmation it opens a
 * DbManager from the connection provider, deletes the collection by id, detaches the view model
 * from its TopLayerFolder parent and publishes BookCollectionRemovedEvent for listeners.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library;
using Fb2Library.Dialogs;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Providers;

[Export(typeof(DeleteBookCollectionCommand))]
sealed class DeleteBookCollectionCommand : CollectionCommandBase
{
	readonly IDatabaseInfoProvider dbInfoProvider;
	readonly IConnectionProvider connectionProvider;
	readonly IEventAggregator eventAggregator;
	readonly Window parentWindow;

	[ImportingConstructor]
	public DeleteBookCollectionCommand(
		IDatabaseInfoProvider dbInfoProvider,
		IConnectionProvider connectionProvider,
		IEventAggregator eventAggregator,
		[Import("MainWindow")]
			Window parentWindow)
			: base("RemoveBookCollectionCommand", dbInfoProvider)
	{
		this.dbInfoProvider = dbInfoProvider;
		this.connectionProvider = connectionProvider;
		this.eventAggregator = eventAggregator;
		this.parentWindow = parentWindow;
	}

	protected override void OnExecute(object parameter)
	{
		// Any other parameter type makes the command do nothing.
		var bookCollection = parameter as BookCollectionFolderViewModel;
		if (bookCollection != null)
		{
			var dialog = new TaskDialog();
			dialog.Title = "Application";
			dialog.Header = String.Format("Are you sure you want to delete collection \"{0}\"?", bookCollection.Title);
			dialog.Content = String.Format("All books assigned to this collection will be removed.");
			dialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Information);
			dialog.MaxWidth = 450d;
			dialog.Owner = parentWindow;
			dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Yes, "Delete", null));
			dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.No, true));
			dialog.Show();
			// Any result other than Yes leaves both the database and the tree untouched.
			if (dialog.Result.StandardButton == TaskDialogButtons.Yes)
			{
				using (var db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
				{
					DeleteCollecionById(db, bookCollection.CollectionId);
					// The tree is updated only when the parent is a TopLayerFolder; otherwise the
					// collection is still deleted and the event is still published.
					var collectionChildren = bookCollection.Parent as TopLayerFolder;
					if (collectionChildren != null)
					{
						collectionChildren.Children.Remove(bookCollection);
					}
					//Refresh
					eventAggregator.GetEvent<BookCollectionRemovedEvent>().Publish(new BookCollectionRemovedEventArgs());
				}
			}
		}
	}

	protected override bool OnCanExecute(object parameter)
	{
		var version = dbInfoProvider.SchemaVersion;
		// A missing schema version disables the command, as does a schema without a collection
		// table.
		return version != null
			? version.HasCollectionTable && parameter is BookCollectionFolderViewModel
			: false;
	}
}
