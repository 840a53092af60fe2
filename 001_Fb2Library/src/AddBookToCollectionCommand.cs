/*
 * Files the selected books into one of the library's user collections. OnCanExecute enables the
 * command only for an open library whose schema has the collection table, an authorized user and
 * at least one BookInfo in the selection. OnExecute collects the book ids, shows the collections
 * in a task dialog and inserts the missing links for the current user. It then publishes
 * CollectionChangedEvent with those ids.
 */
using System;
using System.Collections;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library;
using Fb2Library.Commands;
using Fb2Library.Dialogs;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Providers;

/// <summary>
/// Adds the selected books to the collection the user picks among the library's collections (type 1), for the
/// current user; a book already in it stays once. The counterpart of RemoveBookFromCollectionCommand.
/// </summary>
[ExportCommand("BookListControl.ContextMenu", LabelTitle = "Add to Collection", Name = "AddBookToCollectionCommand", AfterCommand = "ToggleMarkAsFaoriteCommand", BeginGroup = true)]
internal sealed class AddBookToCollectionCommand : LibraryCommand
{
	/// <summary>
	/// All five come from MEF through the importing constructor; mainWindow is used only as the
	/// owner of the picker dialog.
	/// </summary>
	private readonly IDatabaseInfoProvider databaseInfoProvider;
	private readonly IConnectionProvider connectionProvider;
	private readonly IEventAggregator eventAggregator;
	private readonly IUserInfoProvider userInfoContext;
	private readonly Window mainWindow;

	[ImportingConstructor]
	public AddBookToCollectionCommand(IDatabaseInfoProvider databaseInfoProvider, IConnectionProvider connectionProvider, IEventAggregator eventAggregator, IUserInfoProvider userInfoContext, [Import("MainWindow")] Window mainWindow)
		: base("Add to Collection", typeof(BookListControl))
	{
		this.databaseInfoProvider = databaseInfoProvider;
		this.connectionProvider = connectionProvider;
		this.eventAggregator = eventAggregator;
		this.userInfoContext = userInfoContext;
		this.mainWindow = mainWindow;
	}

	protected override void OnExecute(object queryParams)
	{
		// Items that aren't BookInfo are skipped, so a selection of 3 books and 2 authors adds 3
		// books.
		ICollection entities = queryParams as ICollection;
		if (entities == null)
			return;
		int[] bookIds = entities.OfType<BookInfo>().Select(b => b.BookId).ToArray();
		int userId = this.userInfoContext.CurrentUserId;
		using (var db = new DbManager(this.connectionProvider.DataProvider, this.connectionProvider.ConnectionString))
		{
			// Only collections of type UserCollection are listed, ordered by their Left value;
			// ToList runs the query while the connection is still open.
			var list = new ListBox { DisplayMemberPath = "Name", ItemsSource = db.GetTable<BookCollectionTable>().Where(c => c.Type == (int)CollectionType.UserCollection).OrderBy(c => c.Left).ToList() };
			var dialog = new TaskDialog { Title = "Add to Collection", Content = list, Owner = this.mainWindow };
			dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.OK));
			dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));
			dialog.Show();
			// The selection is read once Show has returned; Cancel, or OK with nothing picked,
			// ends here with no insert and no event.
			var collection = list.SelectedItem as BookCollectionTable;
			if (dialog.Result.StandardButton != TaskDialogButtons.OK || collection == null)
				return;
			int collectionId = collection.CollectionId;
			foreach (int bookId in bookIds)
			{
				// Each book is checked before its insert, so a book already in the collection for
				// this user keeps its single row and still counts in the event.
				if (!db.GetTable<BookCollection2>().Any(_ => _.BookId == bookId && _.CollectionId == collectionId && _.UserId == userId))
					db.GetTable<BookCollection2>().Insert(() => new BookCollection2 { BookId = bookId, CollectionId = collectionId, UserId = userId });
			}
		}
		// Published after the DbManager is disposed, with every selected id, including books that
		// were already in the collection.
		this.eventAggregator.GetEvent<CollectionChangedEvent>().Publish(new BookActionEventArgs(bookIds, ChangeKind.Update));
	}

	/// <summary>
	/// As RemoveBookFromCollectionCommand: an open library with the collection table, an authorized user and a
	/// selection of books.
	/// </summary>
	protected override bool OnCanExecute(object queryParams)
	{
		SchemaVersion schema = this.databaseInfoProvider.SchemaVersion;
		ICollection entities = queryParams as ICollection;
		return !string.IsNullOrEmpty(this.connectionProvider.ConnectionString) && schema != null && schema.HasCollectionTable
			&& this.userInfoContext.IsAuthorized && entities != null && entities.OfType<BookInfo>().Any();
	}
}
