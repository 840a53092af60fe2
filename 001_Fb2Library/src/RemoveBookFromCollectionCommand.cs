/*
 * Context-menu command that removes the selected books from the current user's collections. It
 * shows itself only while the navigation service displays the Collection page. Each Navigated
 * event recomputes Visibility, and its change notification drives the binding placed on the menu
 * item container. Execution deletes the matching collection rows in the database and then
 * publishes a CollectionChangedEvent so listeners can refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Fb2Library;
using Fb2Library.Commands;
using Fb2Library.EventBroker;
using Fb2Library.Providers;
using BLToolkit.Data.Linq;

[ExportCommand("BookListControl.ContextMenu", LabelTitle = "Remove from Collection", AfterCommand = "AddBookToCollectionCommand")]
internal sealed class RemoveBookFromCollectionCommand : LibraryCommand, IMenuItemContainerProvider, System.ComponentModel.INotifyPropertyChanged
{
	#region Constructors

	[ImportingConstructor]
	public RemoveBookFromCollectionCommand(System.Windows.Navigation.NavigationService navigationService, IDatabaseInfoProvider databaseInfoProvider, IConnectionProvider connectionProvider, IEventAggregator eventAggregator, IUserInfoProvider userInfoContext)
		: base("Remove from Collection", typeof(BookListControl))
	{
		this.navigationService = navigationService;
		// Because the subscription starts here, the visibility field keeps its default, Visible,
		// until the first navigation occurs.
		this.navigationService.Navigated += this.NavigationService_Navigated;
		this.databaseInfoProvider = databaseInfoProvider;
		this.connectionProvider = connectionProvider;
		this.eventAggregator = eventAggregator;
		this.userInfoContext = userInfoContext;
	}

	#endregion
	#region INotifyPropertyChanged Members

	public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

	[NotifyProperty]
	private void OnPropertyChanged(string propertyName)
	{
		System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
		if (handler != null)
			handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
	}

	#endregion
	#region Properties

	public Visibility Visibility
	{
		get { return this.visibility; }
		set
		{
			if (this.visibility != value)
			{
				this.visibility = value;
				this.OnPropertyChanged("Visibility");
			}
		}
	}

	#endregion
	#region Methods-Command

	private System.Windows.Visibility UpdateVisibility()
	{
		NavigationTarget target = this.navigationService.Content as NavigationTarget;
		// Only the Path components are compared, unescaped and ignoring case, so
		// "/collection.xaml" matches too.
		if (target != null && Uri.Compare(target.Uri, new Uri("/Collection.xaml", UriKind.Relative), UriComponents.Path, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0)
			return System.Windows.Visibility.Visible;
		return System.Windows.Visibility.Collapsed;
	}

	private void NavigationService_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
	{
		this.Visibility = this.UpdateVisibility();
	}

	public MenuItem CreateItemContainer(object context)
	{
		MenuItem menuItem = new MenuItem();
		// Binding to this command instance lets PropertyChanged from the Visibility setter show or
		// hide the item without rebuilding it.
		menuItem.SetBinding(MenuItem.VisibilityProperty, new System.Windows.Data.Binding("Visibility") { Source = this });
		return menuItem;
	}

	protected override void OnExecute(object queryParams)
	{
		ICollection entities = queryParams as ICollection;
		if (entities != null)
		{
			// Items of any other type in the selection are ignored. If none remain, both the
			// database work and the event are skipped.
			List<BookCollectionViewModel2> entityInfos = entities.OfType<BookCollectionViewModel2>().ToList();
			if (entityInfos.Count > 0)
			{
				var db = new BLToolkit.Data.DbManager(this.connectionProvider.DataProvider, this.connectionProvider.ConnectionString);
				try
				{
					for (int i = 0; i < entityInfos.Count; i++)
					{
						var b = entityInfos[i];

						int collectionId = b.CollectionId;
						// Each selected item issues its own delete, limited to its book, its
						// collection and the current user, so rows of other users are never
						// touched.
						db.GetTable<BookCollection2>()
						  .Where(_ => _.BookId == b.BookId && _.CollectionId == collectionId && _.UserId == this.userInfoContext.CurrentUserId)
						  .Delete();
					}
				}
				finally
				{
					// The finally block disposes the connection even when a delete throws; the
					// exception then propagates, and the event below is not published.
					db.Dispose();
				}

				// The event carries the book ids of all filtered items, including any whose delete
				// matched no row.
				this.eventAggregator.GetEvent<CollectionChangedEvent>().Publish(new BookActionEventArgs(entityInfos.Select(_ => _.BookId).ToArray(), ChangeKind.RemovedFromCollection));
			}
		}
	}

	protected override bool OnCanExecute(object queryParams)
	{
		// The command is enabled only with a configured connection, a schema that has the
		// collection table, an authorized user and at least one collection item in the selection.
		if (!string.IsNullOrEmpty(this.connectionProvider.ConnectionString))
		{
			var schema = this.databaseInfoProvider.SchemaVersion;
			if (schema == null)
				return false;
			if (!schema.HasCollectionTable)
				return false;
			if (!this.userInfoContext.IsAuthorized)
				return false;

			ICollection entities = queryParams as ICollection;
			if (entities != null && entities.OfType<BookCollectionViewModel2>().Any())
				return true;
		}
		return false;
	}

	#endregion
	#region Fields

	private readonly IDatabaseInfoProvider databaseInfoProvider;
	private readonly IUserInfoProvider userInfoContext;
	private System.Windows.Visibility visibility;

	private readonly System.Windows.Navigation.NavigationService navigationService;
	private readonly IEventAggregator eventAggregator;
	private readonly IConnectionProvider connectionProvider;

	#endregion
}
