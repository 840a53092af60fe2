/*
 * Shows the library's series in a grid, with nested series as child rows under their parent, and
 * the books of the current series in a list beside it. Series and their book counts load on a
 * background worker, and until that list exists, filter changes and navigation targets wait in a
 * queue that runs once the load completes. Events from the aggregator then adjust the loaded
 * counts in place, re-run the filters and, when the network status changes, count either all books
 * or only the books at hand. A DevExpress criteria filter combines with an optional hide-empty
 * rule, at the top level and inside each series' children view. The grid's active record drives
 * the selected series, which reloads the book list in the background.
 */
using BLToolkit.Data;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using Fb2Library.Behaviors;
using Fb2Library.Commands;
using Fb2Library.Config;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Models;
using Fb2Library.Providers;
using Fb2Library.Services;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Reflection;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace Fb2Library
{
	/// <summary>
	/// Представление со списком книг серии.
	/// </summary>
	[Export(typeof(Page))]
	[PageMetadata("/BooksBySeries.xaml", ShowOnStartup = true, MaxOccurs = 1, Position = 2)]
	public partial class BooksBySeries : Page, INavigableView, IPartImportsSatisfiedNotification, INotifyPropertyChanged, IProvideCustomContentState, IFilteredView
	{
		/// <summary>
		/// Compared with the closed view's address in the ViewClosedEvent handler, so this page
		/// saves its layout only when it is the view being closed.
		/// </summary>
		private static readonly Uri pageUri = new Uri("/BooksBySeries.xaml", UriKind.Relative);

		/// <summary>
		/// Команда копирования названия серии.
		/// </summary>
		public static readonly RoutedCommand CopySerieTitleCommand;

		/// <summary>
		/// Every change calls OnSelectedSequenceChanged, which reloads the book list. The value is
		/// set from the grid's activated record after a 750 ms throttle.
		/// </summary>
		public static readonly DependencyProperty SelectedSequenceProperty = DependencyProperty.Register("SelectedSequence", typeof(SequenceViewModel), typeof(BooksBySeries), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnSelectedSequenceChanged)));

		/// <summary>
		/// Has no change callback; the value is only read when GetContentState captures the page
		/// state.
		/// </summary>
		public static readonly DependencyProperty SelectedBookProperty = DependencyProperty.Register("SelectedBook", typeof(BookInfo), typeof(BooksBySeries), new FrameworkPropertyMetadata((PropertyChangedCallback)null));

		/// <summary>
		/// A change runs UpdateFilter, which applies the filter at once or queues it until the
		/// series are loaded. A null criteria leaves only the availability rule in force.
		/// </summary>
		public static readonly DependencyProperty FilterProperty = DependencyProperty.Register("Filter", typeof(CriteriaOperator), typeof(BooksBySeries), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnFilterChanged)));

		private NavigationTarget navigationTarget;
		/// <summary>
		/// Actions that need the series view; they are enqueued under pendingActionsLock while
		/// viewModels is null and run in order by OnSequencesLoaded.
		/// </summary>
		private readonly Queue<Action> pendingActions;

		/// <summary>
		/// Guards the viewModels and viewModelsSource swaps. C# locks are reentrant on one thread,
		/// so ApplyFilter taking this lock again inside UpdateFilter's lock does not block.
		/// </summary>
		private readonly object sequencesLock = new object();
		/// <summary>
		/// The grid's data source. Null means the series have not loaded yet or were dropped after
		/// a connection string change; every event handler tests it before touching
		/// viewModelsSource.
		/// </summary>
		private ListCollectionView viewModels;
		/// <summary>
		/// Keyed by SequenceId and holding every series, nested ones included; nested series are
		/// also linked into their parent's Children.
		/// </summary>
		private SequenceLookup viewModelsSource;
		
		private readonly object pendingActionsLock = new object();
		/// <summary>
		/// Lets ExpressionEvaluator resolve the criteria's property names against
		/// SequenceViewModel.
		/// </summary>
		private PropertyDescriptorCollection filterPropertyDescriptors;

		private IEnumerable<Lazy<ICommand, ICommandMetadataView>> contextMenuCommands;
		private bool isActive;
		/// <summary>
		/// Set when the current user changes while the page is inactive, so Activate reloads the
		/// book list once instead of reloading in the background.
		/// </summary>
		private bool summaryNeedsUpdate;
		private IViewLayout viewLayout;
		/// <summary>
		/// Cached result of IsBookCountOutdated; every SequenceViewModel reads it through
		/// HideUnavailableItems when computing Count.
		/// </summary>
		private bool hideUnavailableSequences;
		private readonly ICommand toggleSidebarCommand;
		private readonly FieldLayout filterExpressionField;
		private readonly FieldLayout filterPresetsField;
		/// <summary>
		/// Records which kind of count is loaded into Count and OnlineCount. It is written from the
		/// load worker and from the counting tasks.
		/// </summary>
		private LoadFlags loadFlags;

		/// <summary>
		/// Событие изменения свойства.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#region Constructors
		/// <summary>
		/// Состояние представления.
		/// </summary>
		[Serializable]
		private sealed class BooksBySeriesContentState : CustomContentState
		{
			/// <summary>
			/// Captured by GetContentState so journal navigation can restore the filter and the
			/// grid's selection.
			/// </summary>
			private readonly CriteriaOperator filter;
			private readonly SequenceViewModel selectedSequence;
			private readonly BookInfo selectedBook;

			public BooksBySeriesContentState(CriteriaOperator filter, SequenceViewModel selectedSequence, BookInfo selectedBook)
			{
				this.filter = filter;
				this.selectedSequence = selectedSequence;
				this.selectedBook = selectedBook;
			}

			/// <summary>
			/// Finds this page through the navigation target held as the navigation content; the
			/// filter is restored first, then the selection is applied to the grid rows.
			/// </summary>
			public override void Replay(NavigationService navigationService, NavigationMode navigationMode)
			{
				var navigationTarget = navigationService.Content as NavigationTarget;
				var page = navigationTarget != null ? navigationTarget.Page as BooksBySeries : null;

				if (page != null)
				{
					// Восстанавливаем состояние представления
					page.Filter = filter;
					var grid = page.dataGrid;
					if (selectedSequence != null)
					{
						// Passing true searches child rows too, so a nested series can be found
						// and restored.
						var record = (DataRecord)grid.GetRecordFromDataItem(selectedSequence, true);
						// The selection is cleared and moved only when another row is selected and
						// this one is not; the active record is set in either case.
						if (record != null && !record.IsSelected && grid.SelectedItems.Records.Count > 0)
						{
							grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
							record.IsSelected = true;
						}
						grid.ActiveRecord = record;
					}
					else
					{
						grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
						grid.ActiveRecord = null;
					}
				}
			}
		}

		/// <summary>
		/// Статический конструктор.
		/// </summary>
		static BooksBySeries()
		{
			CopySerieTitleCommand = new RoutedCommand("CopySerieTitleCommand", typeof(BooksBySeries));
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		public BooksBySeries()
		{
			// Must run first: dataGrid, gridSplitter and the other named controls used below are
			// created by it.
			InitializeComponent();
			filterPropertyDescriptors = TypeDescriptor.GetProperties(typeof(SequenceViewModel));
			pendingActions = new Queue<Action>();
			toggleSidebarCommand = new SidebarToggleCommand(gridSplitter);

			// Throttle passes on only the last RecordActivated after 750 ms of quiet, so paging
			// quickly through rows starts one book load. It raises its value on a timer thread,
			// hence BeginInvoke to set the dependency property on the UI thread.
			Observable
				.FromEventPattern<RecordActivatedEventArgs>(dataGrid, "RecordActivated")
				.Throttle(TimeSpan.FromMilliseconds(750))
				.Subscribe(e => Dispatcher.BeginInvoke(new Action(() => DataGridActiveRecordChanged(e.Sender, e.EventArgs))));

			// The layouts are looked up by key, so these keys must match the ones declared in the
			// XAML.
			filterExpressionField = dataGrid.FieldLayouts["FilterExpressionFieldLayout"];
			filterPresetsField = dataGrid.FieldLayouts["FilterPresetsFieldLayout"];
		}
		#endregion Constructors

		/// <summary>
		/// Поток БД.
		/// </summary>
		[Import(typeof(IConnectionProvider), AllowDefault = false)]
		protected IConnectionProvider ConnectionProvider { set; private get; }

		/// <summary>
		/// Агрегатор событий.
		/// </summary>
		[Import(typeof(IEventAggregator))]
		protected IEventAggregator EventAggregator { set; private get; }

		/// <summary>
		/// Информация о пользователе.
		/// </summary>
		[Import(typeof(IUserInfoProvider), AllowDefault = false)]
		protected IUserInfoProvider UserInfoProvider { set; private get; }

		/// <summary>
		/// Менеджер конфигурации.
		/// </summary>
		[Import(typeof(IConfigManager), AllowDefault = false)]
		protected IConfigManager ConfigManager { set; private get; }
		
		/// <summary>
		/// Менеджер расположения элементов пользовательского интерфейса.
		/// </summary>
		[Import(typeof(ILayoutManager), AllowDefault = false)]
		protected ILayoutManager LayoutManager { set; private get; }
		
		/// <summary>
		/// Сервис формирования изображений.
		/// </summary>
		[Import(typeof(IImageLoadingService), AllowDefault = false)]
		protected IImageLoadingService LoadingService { set; private get; }
		
		/// <summary>
		/// Информация о структуре базы данных.
		/// </summary>
		[Import(typeof(IDatabaseInfoProvider), AllowDefault = false)]
		protected IDatabaseInfoProvider DatabaseInfoProvider { set; private get; }

		/// <summary>
		/// Информация о состоянии подключения к сети.
		/// </summary>
		[Import]
		protected INetworkStatusProvider NetworkStatusProvider { set; private get; }

		/// <summary>
		/// Контекстное меню списка серии.
		/// </summary>
		[ImportMany("SerieList.ContextMenu", typeof(ICommand), AllowRecomposition = true)]
		protected IEnumerable<Lazy<ICommand, ICommandMetadataView>> ContextMenuCommands
		{
			// AllowRecomposition lets MEF set this again when the exports change, and each set
			// rebuilds the grid's context menu.
			set
			{
				contextMenuCommands = value;
				SequenceList_UpdateContextMenu();
			}
		}

		/// <summary>
		/// Навигационный сервис.
		/// </summary>
		[Import(typeof(NavigationService))]
		protected NavigationService Navigation { set; private get; }

		/// <summary>
		/// Выделенная серия
		/// </summary>
		SequenceViewModel SelectedSequence
		{
			get
			{
				return (SequenceViewModel)GetValue(SelectedSequenceProperty);
			}
			set
			{
				SetValue(SelectedSequenceProperty, value);
			}
		}

		/// <summary>
		/// Книга, выделенная в списке книг.
		/// </summary>
		public BookInfo SelectedBook
		{
			get
			{
				return (BookInfo)GetValue(SelectedBookProperty);
			}
			set
			{
				SetValue(SelectedBookProperty, value);
			}
		}

		/// <summary>
		/// Выражение фильтра выборки серий.
		/// </summary>
		public CriteriaOperator Filter
		{
			get
			{
				return (CriteriaOperator)GetValue(FilterProperty);
			}
			set
			{
				SetValue(FilterProperty, value);
			}
		}
		
		/// <summary>
		/// Адрес представления.
		/// </summary>
		Uri PageUri
		{
			get
			{
				return pageUri;
			}
		}

		/// <summary>
		/// Скрывать недоступные книги.
		/// </summary>
		/// <value>
		/// <c>true</c> - недоступные книги скрываются; <c>false</c> - показываются все книги.
		/// </value>
		public bool HideUnavailableItems
		{
			get
			{
				return hideUnavailableSequences;
			}
		}

		#region Support Methods
		/// <summary>
		/// Определяет, нужно ли скрывать недоступные книги в автономном режиме.
		/// </summary>
		private bool IsBookCountOutdated()
		{
			// True only when the configuration and network services exist, the hide-unavailable
			// option is on and the status is exactly Offline; any other status gives false.
			if (ConfigManager != null && NetworkStatusProvider != null)
			{
				GeneralConfigSection generalConfig = 
					ConfigManager.GetConfigSection<GeneralConfigSection>(GeneralConfigSection.SectionName);
				if (generalConfig.HideUnavailableItems)
				{
					if (NetworkStatusProvider.NetworkStatus == NetworkStatus.Offline)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Рассылает уведомление об изменении свойства.
		/// </summary>
		[NotifyProperty]
		private void NotifyPropertyChanged(string propertyName)
		{
			// The handler is copied to a local so that an unsubscribe between the null check and
			// the call cannot null it out.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Returns the series named by item.ParentId from the top-level lookup, that is the item's
		/// parent; null for a root series or when the parent is not loaded.
		/// </summary>
		private SequenceViewModel FindSequenceViewModelByLocation(SequenceViewModel item)
		{
			if (item.ParentId.HasValue &&
				viewModelsSource.Contains(item.ParentId.Value))
			{
				return viewModelsSource[item.ParentId.Value];
			}
			return null;
		}

		/// <summary>
		/// Gives the collection that holds the item as a child: the whole lookup for a series
		/// without a parent, otherwise the parent's Children, or null if the parent is missing.
		/// </summary>
		private IList<SequenceViewModel> FindChildrenCollection(SequenceViewModel item)
		{
			if (!item.ParentId.HasValue)
			{
				return viewModelsSource;
			}
			SequenceViewModel parent = FindSequenceViewModelByLocation(item);
			return parent != null ? parent.Children : null;
		}

		/// <summary>
		/// A series that names itself as parent counts as a root. For a nested series, the update
		/// runs against the parent's children-view filter; if the item's visibility flipped, each
		/// ancestor is put back into its owner collection, walking upward, so the views above it
		/// re-run their filters.
		/// </summary>
		private void UpdateViewModel(SequenceViewModel item, Action<SequenceViewModel> updateAction)
		{
			if (item.ParentId.HasValue && item.SequenceId != item.ParentId)
			{
				SequenceViewModel parent = FindSequenceViewModelByLocation(item);
				if (parent != null && UpdateViewModel(parent.Children, parent.ChildrenView.Filter, item, updateAction))
				{
					do
					{
						IList<SequenceViewModel> owner = FindChildrenCollection(parent);
						if (owner != null)
						{
							int pos = owner.IndexOf(parent);
							if (pos >= 0)
							{
								// Assigning the same parent at its own index raises a replace
								// notification on an ObservableCollection, which makes views over
								// that collection re-evaluate the entry.
								owner[pos] = parent;
							}
						}
						// Stops at a root or at a self-parented series, so the walk cannot loop.
						parent = parent.SequenceId != parent.ParentId ? FindSequenceViewModelByLocation(parent) : null;
					} while (parent != null);
				}
			}
			else
			{
				UpdateRootViewModel(item, updateAction);
			}
		}

		/// <summary>
		/// Filter results before and after the update are XORed to detect a change in visibility.
		/// With hide-empty on, a count going from 1 to 0 gives true before and false after, so the
		/// result is true and the item is re-placed; a count going from 3 to 2 gives true both
		/// times, so the result is false and nothing moves.
		/// </summary>
		private void UpdateRootViewModel(SequenceViewModel item, Action<SequenceViewModel> updateAction)
		{
			bool orphaned = false;

			Predicate<object> filter = viewModels.Filter;
			if (filter != null)
			{
				orphaned = filter(item);
			}
			
			// Обновляем счётчик книг в серии
			updateAction(item);
			
			if (filter != null)
			{
				orphaned ^= filter(item);

				// ViewModel возможно, изменила своё положение в списке
				if (orphaned)
				{
					int pos = viewModelsSource.IndexOf(item);
					if (pos >= 0)
					{
						// Puts the item back at its own index, as the nested path does with
						// owner[pos].
						viewModelsSource.ReplaceItemAt(pos, item);
					}
				}
			}
		}

		/// <summary>
		/// Same XOR test for a children collection. It returns true only when visibility flipped
		/// and the item was found, which tells the caller to propagate up the parent chain.
		/// </summary>
		private static bool UpdateViewModel(IList<SequenceViewModel> sourceCollection, Predicate<object> filter, SequenceViewModel item, Action<SequenceViewModel> updateAction)
		{
			bool orphaned = false;

			if (filter != null)
			{
				orphaned = filter(item);
			}

			// Обновляем количество книг в серии
			updateAction(item);
			if (filter != null)
			{
				orphaned ^= filter(item);

				// ViewModel возможно, изменила своё положение в списке
				if (orphaned)
				{
					int pos = sourceCollection.IndexOf(item);
					if (pos >= 0)
					{
						sourceCollection[pos] = item;
						return true;
					}
				}
			}

			return false;
		}
		
		/// <summary>
		/// Обновляет представление списка серий.
		/// </summary>
		/// <remarks>Если список серий ещё не загружен, обновление откладывается до его загрузки.</remarks>
		private void UpdateFilter()
		{
			// Takes sequencesLock, then pendingActionsLock, in the same order as OnSequencesLoaded
			// and NavigateToTarget.
			Action action = ApplyFilter;
			lock (sequencesLock)
			{
				if (viewModels != null)
				{
					action();
				}
				else
				{
					lock (pendingActionsLock)
					{
						pendingActions.Enqueue(action);	
					}
				}
			}
		}

		/// <summary>
		/// Применяет настройки отображения текста.
		/// </summary>
		private void ApplyGeneralTextOptions()
		{
			// Text options are inherited attached properties, so setting them on the page reaches
			// the grid and the book list inside it.
			GeneralConfigSection generalConfig = ConfigManager.GetConfigSection<GeneralConfigSection>(GeneralConfigSection.SectionName);
			if (generalConfig != null)
			{
				TextOptions.SetTextFormattingMode(this, generalConfig.TextFormattingMode);
				TextOptions.SetTextRenderingMode(this, generalConfig.TextRenderingMode);
			}
		}

		/// <summary>
		/// Создаёт представление списка серий.
		/// </summary>
		private void InitializeSequencesView()
		{
			lock (sequencesLock)
			{
				// A new view starts without a filter, so callers apply the filter after creating
				// it.
				viewModels = new ListCollectionView(viewModelsSource);
			}
		}

		/// <summary>
		/// Пересоздаёт представление списка серий.
		/// </summary>
		private void ResetSequencesView()
		{
			lock (sequencesLock)
			{
				viewModels = new ListCollectionView(viewModelsSource);
			}
		}
		#endregion Support Methods

		#region Event Handling
		/// <summary>
		/// Подписывается на события приложения после удовлетворения импортов.
		/// </summary>
		public void OnImportsSatisfied()
		{
			// Only drops the view. The next Loaded event then reloads because viewModels is null,
			// and until then the count handlers do nothing while UpdateFilter queues its work.
			ConnectionStringChangedEvent connectionStringChangedEvent = EventAggregator.GetEvent<ConnectionStringChangedEvent>();
			connectionStringChangedEvent.Subscribe(ThreadOption.UIThread, e =>
			{
				lock (sequencesLock)
				{
					viewModels = null;
				}
			});

			ConfigurationChangedEvent configurationChangedEvent = EventAggregator.GetEvent<ConfigurationChangedEvent>();
			configurationChangedEvent.Subscribe(ThreadOption.UIThread, e =>
			{
				switch (e.PropertyName)
				{
					case GeneralConfigSection.TextFormattingModePropertyName:
					case GeneralConfigSection.TextRenderingModePropertyName:
						ApplyGeneralTextOptions();
						break;

					// Re-applies the filter when the counters are loaded, so the hide-empty rule
					// sees the current counts.
					case GeneralConfigSection.AutoUpdateBookCounterPropertyName:
						lock (sequencesLock)
						{
							if (viewModels != null)
							{
								UpdateFilter();
							}
						}
						break;

					// Recomputes the hide flag, then raises SequencesView, which every
					// SequenceViewModel turns into a Count change. Inside DeferRefresh the
					// top-level view refreshes once on dispose, and UpdateFilter then re-applies
					// hide-empty to the new counts.
					case GeneralConfigSection.HideUnavailableItemsPropertyName:
						hideUnavailableSequences = IsBookCountOutdated();
						lock (sequencesLock)
						{
							if (viewModels != null)
							{
								using (viewModels.DeferRefresh())
								{
									NotifyPropertyChanged("SequencesView");
								}
								UpdateFilter();
							}
						}
						break;
				}
			});
			
			ScreenOrientationChangedEvent orientationChangedEvent = EventAggregator.GetEvent<ScreenOrientationChangedEvent>();
			orientationChangedEvent.Subscribe(ThreadOption.UIThread, e =>
			{
				switch (e.Orientation)
				{
					case ScreenOrientation.Portrait:
						// Portrait collapses the sidebar splitter and landscape expands it; other
						// orientations leave it as is.
						gridSplitter.IsCollapsed = true;
						break;

					case ScreenOrientation.Landscape:
						gridSplitter.IsCollapsed = false;
						break;
				}
			});

			CurrentUserChangedEvent userChangedEvent = EventAggregator.GetEvent<CurrentUserChangedEvent>();
			userChangedEvent.Subscribe(ThreadOption.UIThread, e =>
			{
				// While active, the book list reloads at once; otherwise the reload is deferred
				// until Activate.
				if (isActive)
				{
					UpdateBookList();
				}
				else
				{
					summaryNeedsUpdate = true;
				}
			});

			SequenceAddedEvent sequenceAddedReceiver = EventAggregator.GetEvent<SequenceAddedEvent>();
			// A new series goes into the top-level lookup and, when its parent is loaded and is
			// not the series itself, into that parent's Children too. An id already present is
			// ignored.
			sequenceAddedReceiver.Subscribe(ThreadOption.UIThread, e =>
			{
				lock (sequencesLock)
				{
					if (viewModels != null)
					{
						SequenceViewModel sequenceViewModel = new SequenceViewModel(this, e.Sequence);
						int sequenceId = sequenceViewModel.SequenceId;
						if (!viewModelsSource.Contains(sequenceId))
						{
							viewModelsSource.Add(sequenceViewModel);
							if (sequenceViewModel.ParentId.HasValue &&
								sequenceViewModel.SequenceId != sequenceViewModel.ParentId &&
								viewModelsSource.Contains(sequenceViewModel.ParentId.Value))
							{
								SequenceViewModel parentSequence = viewModelsSource[sequenceViewModel.ParentId.Value];
								parentSequence.Children.Add(sequenceViewModel);
							}
						}
					}
				}
			});
			
			BookSerieRemovedEvent bookSerieRemovedReceiver = EventAggregator.GetEvent<BookSerieRemovedEvent>();
			bookSerieRemovedReceiver.Subscribe(ThreadOption.UIThread, e =>
			{
				lock (sequencesLock)
				{
					if (viewModels != null)
					{
						int? sequenceId = e.SequenceInfo.SequenceId;
						if (sequenceId.HasValue && viewModelsSource.Contains(sequenceId.Value))
						{
							SequenceViewModel sequenceViewModel = viewModelsSource[sequenceId.Value];
							// Removing through the ListCollectionView removes the item from its
							// source list, the lookup.
							viewModels.Remove(sequenceViewModel);
						}
					}
				}
			});
			
			BookAddedEvent bookAddedEvent = EventAggregator.GetEvent<BookAddedEvent>();
			// Adds one book to each listed series; series that are not loaded are skipped.
			bookAddedEvent.Subscribe(ThreadOption.UIThread, e =>
			{
				lock (sequencesLock)
				{
					if (viewModels != null)
					{
						if (e.Sequences != null)
						{
							foreach (Entities.SequenceInfo sequenceInfo in e.Sequences)
							{
								if (viewModelsSource.Contains(sequenceInfo.SequenceId))
								{
									SequenceViewModel sequenceViewModel = viewModelsSource[sequenceInfo.SequenceId];
									UpdateViewModel(sequenceViewModel, ma =>
									{
										ma.Count++;
									});
								}
							}
						}
					}
				}
			});
			
			BookUpdatedEvent bookUpdatedEvent = EventAggregator.GetEvent<BookUpdatedEvent>();
			// Series in Sequences lose a book and series in UpdatedSequences gain one. For
			// example, a book moved from series 5 to series 7 gives 5 a decrement and 7 an
			// increment.
			bookUpdatedEvent.Subscribe(ThreadOption.UIThread, e =>
			{
				lock (sequencesLock)
				{
					if (viewModels != null)
					{
						if (e.Sequences != null)
						{
							foreach (int sequenceId in e.Sequences)
							{
								if (viewModelsSource.Contains(sequenceId))
								{
									SequenceViewModel sequenceViewModel = viewModelsSource[sequenceId];
									UpdateViewModel(sequenceViewModel, ma =>
									{
										ma.Count--;
									});
								}
							}
						}

						if (e.UpdatedSequences != null)
						{
							foreach (int sequenceId in e.UpdatedSequences)
							{
								if (viewModelsSource.Contains(sequenceId))
								{
									SequenceViewModel sequenceViewModel = viewModelsSource[sequenceId];
									UpdateViewModel(sequenceViewModel, ma =>
									{
										ma.Count++;
									});
								}
							}
						}
					}
				}
			});
			
			BookRemovedEvent bookRemovedEvent = EventAggregator.GetEvent<BookRemovedEvent>();
			// Takes one book off each listed series that is loaded.
			bookRemovedEvent.Subscribe(ThreadOption.UIThread, e =>
			{
				lock (sequencesLock)
				{
					if (viewModels != null)
					{
						if (e.Sequences != null)
						{
							foreach (int sequenceId in e.Sequences)
							{
								if (viewModelsSource.Contains(sequenceId))
								{
									SequenceViewModel sequenceViewModel = viewModelsSource[sequenceId];
									UpdateViewModel(sequenceViewModel, ma =>
									{
										ma.Count--;
									});
								}
							}
						}
					}
				}
			});

			NetworkStatusChangedEvent networkStatusChangedEvent = EventAggregator.GetEvent<NetworkStatusChangedEvent>();
			networkStatusChangedEvent.Subscribe(ThreadOption.UIThread, e =>
			{
				// The scheduler is captured here, on the UI thread, so the continuation in
				// RefreshOnlineCounts runs UpdateFilter back on the UI thread.
				TaskScheduler uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
				// ApplicationIdle priority makes the refresh wait until the dispatcher has no
				// higher-priority work.
				Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, new Action(() => RefreshOnlineCounts(uiScheduler)));
			});

			// Controls are registered before ApplyLayout runs at the end of this method, so the
			// saved layout can be restored onto them.
			viewLayout = LayoutManager.CreateLayout("/BooksBySeries.xaml");
			viewLayout.RegisterControl<XamDataGrid>(dataGrid);
			viewLayout.RegisterControl<BookListControl>(bookList);
			viewLayout.RegisterControl<ExtendedGridSplitter>(gridSplitter);

			ViewClosedEvent viewClosedEvent = EventAggregator.GetEvent<ViewClosedEvent>();
			// PublisherThread runs the save on whichever thread announces the close. Addresses are
			// compared on path and query only, ignoring case.
			viewClosedEvent.Subscribe(ThreadOption.PublisherThread, e =>
			{
				// Сохраняем расположение элементов при закрытии текущего представления
				if (Uri.Compare(e.ViewUri, PageUri, UriComponents.PathAndQuery, UriFormat.Unescaped, StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					LayoutManager.SaveLayout(viewLayout);
				}
			});

			CurrentCultureChangedEvent currentCultureChangedEvent = EventAggregator.GetEvent<CurrentCultureChangedEvent>();
			// The menu is rebuilt so its headers are read from the command metadata again.
			currentCultureChangedEvent.Subscribe(ThreadOption.UIThread, e => SequenceList_UpdateContextMenu());
			// A bookmark change reloads the book list whether or not the page is active.
			EventAggregator.GetEvent<BookMarkChanged>().Subscribe(ThreadOption.UIThread, e => UpdateBookList());

			ApplyGeneralTextOptions();
			// The initial flag must be set before any series loads, because Count reads it.
			hideUnavailableSequences = IsBookCountOutdated();
			LayoutManager.ApplyLayout(viewLayout);
		}

		private void BooksBySeries_Initialized(object sender, EventArgs e)
		{
			// The list shows an empty source until a series is selected.
			bookList.DataSource = BookViewModel.Empty;
		}

		private void BooksBySeries_Loaded(object sender, RoutedEventArgs e)
		{
			// Loaded can fire again whenever the page re-enters the visual tree, so a load starts
			// only when there is no view yet: on first show, or after a connection change.
			lock (sequencesLock)
			{
				if (viewModels == null)
				{
					LoadSequences();
				}
			}
		}

		private static void OnSelectedSequenceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BooksBySeries view = d as BooksBySeries;
			if (view != null)
			{
				view.UpdateBookList();
			}
		}

		private static void OnFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BooksBySeries view = d as BooksBySeries;
			if (view != null)
			{
				view.UpdateFilter();
			}
		}
		#endregion Event Handling

		#region Loading
		/// <summary>
		/// Загружает список серий в фоновом режиме.
		/// </summary>
		private void LoadSequences()
		{
			// RunWorkerCompleted runs on the UI thread here, because the worker is started from
			// the UI thread. The busy indicator stays on until completion, and Refresh checks it
			// to avoid overlapping loads.
			BackgroundWorker worker = new BackgroundWorker();
			worker.DoWork += LoadSequencesWork;
			CompletionHandler gate = new CompletionHandler();
			busyIndicator.IsBusy = true;
			worker.RunWorkerCompleted += (sender, e) => OnSequencesLoaded(gate, e);
			worker.RunWorkerAsync();
		}

		/// <summary>
		/// Загружает список книг выделенной серии в фоновом режиме.
		/// </summary>
		private void UpdateBookList()
		{
			// The selection is read here on the UI thread because a dependency property cannot be
			// read from the worker thread.
			SequenceViewModel selectedSequence = SelectedSequence;
			BookBuffer<BookViewModel> bookQuery = null;
			BackgroundWorker worker = new BackgroundWorker();
			// The lambda captures the local bookQuery and passes it by ref, so the list assigned
			// on the worker is what the completion lambda later receives.
			worker.DoWork += (sender, e) => LoadBooks(selectedSequence, ref bookQuery, e);
			CompletionHandler gate = new CompletionHandler();
			// The busy indicator is shown only while the grid's incremental-search state is
			// Normal.
			if (IncrementalSearchBehavior.GetDataPresenterState(dataGrid) == DataPresenterState.Normal)
			{
				busyIndicator.IsBusy = true;
			}
			worker.RunWorkerCompleted += (sender, e) => OnBooksLoaded(selectedSequence, bookQuery, gate, e);
			worker.RunWorkerAsync();
		}

		/// <summary>
		/// Loads the series with their book counts (all books online, the books at hand offline) and links each under
		/// its parent; every series also stays in the top-level list.
		/// </summary>
		private void LoadSequencesWork(object sender, DoWorkEventArgs e)
		{
			// With an empty connection string, the result is an empty lookup and loadFlags keeps
			// its old value.
			SequenceLookup sequences = new SequenceLookup();
			if (!string.IsNullOrEmpty(ConnectionProvider.ConnectionString))
			{
				using (DbManager db = new DbManager(ConnectionProvider.DataProvider, ConnectionProvider.ConnectionString))
				{
					IQueryable<BookSequence> links = db.GetTable<BookSequence>();
					// Whenever the status is not Online, only links to books with a file name, or
					// that IsBookExists accepts, are counted.
					if (NetworkStatusProvider.NetworkStatus != NetworkStatus.Online)
					{
						links = from bookSequence in links
								join book in db.GetTable<BookInfo>() on bookSequence.BookId equals book.BookId
								where book.FileName != null || Entities.Linq.IsBookExists(db, book)
								select bookSequence;
					}
					// One count per series id that has links. Series with no links are missing
					// here, so TryGetValue leaves their count at 0.
					var counts = (from bookSequence in links
								  group bookSequence by bookSequence.SequenceId into sequenceGroup
								  select new { SequenceId = sequenceGroup.Key, BookCount = sequenceGroup.Count() })
						.ToDictionary(c => c.SequenceId, c => c.BookCount);
					foreach (Entities.SequenceInfo sequence in db.GetTable<Entities.SequenceInfo>().ToList())
					{
						SequenceViewModel viewModel = new SequenceViewModel(this, sequence);
						int count;
						counts.TryGetValue(sequence.SequenceId, out count);
						viewModel.Count = count;
						// A duplicate id keeps the first view model.
						if (!sequences.Contains(viewModel.SequenceId))
						{
							sequences.Add(viewModel);
						}
					}
					// Assigned rather than ORed, so a fresh load forgets the other kind of count.
					loadFlags = NetworkStatusProvider.NetworkStatus == NetworkStatus.Online ? LoadFlags.AllBooksCounted : LoadFlags.LocalBooksCounted;
				}
			}
			// Children are linked only after every series is loaded, so the order of the rows does
			// not matter. A series that names itself as parent is left out so it cannot contain
			// itself.
			foreach (SequenceViewModel sequence in sequences)
			{
				if (sequence.ParentId.HasValue && sequence.ParentId.Value != sequence.SequenceId && sequences.Contains(sequence.ParentId.Value))
				{
					sequences[sequence.ParentId.Value].Children.Add(sequence);
				}
			}
			e.Result = sequences;
		}

		/// <summary>
		/// Shows the loaded series, then runs what was queued while they were missing (the filter, the navigation target).
		/// </summary>
		private void OnSequencesLoaded(CompletionHandler gate, RunWorkerCompletedEventArgs e)
		{
			gate.Stop();
			busyIndicator.IsBusy = false;
			if (e.Error != null)
			{
				// The worker's exception is rethrown on the UI thread after the busy indicator has
				// been cleared.
				throw new TargetInvocationException(e.Error);
			}
			Action[] actions;
			lock (sequencesLock)
			{
				// The source, the view and the grid binding change under the lock, and the filter
				// is applied before the queued actions run. Those actions are copied out and run
				// outside both locks, and each takes sequencesLock again itself.
				viewModelsSource = (SequenceLookup)e.Result;
				InitializeSequencesView();
				dataGrid.DataSource = viewModels;
				ApplyFilter();
				lock (pendingActionsLock)
				{
					actions = pendingActions.ToArray();
					pendingActions.Clear();
				}
			}
			foreach (Action action in actions)
			{
				action();
			}
		}

		/// <summary>
		/// The books of the series with the current user's marks; none without a series or a database.
		/// </summary>
		private void LoadBooks(SequenceViewModel sequence, ref BookBuffer<BookViewModel> books, DoWorkEventArgs e)
		{
			if (sequence == null || string.IsNullOrEmpty(ConnectionProvider.ConnectionString))
			{
				// Leaving books null makes OnBooksLoaded show the empty list.
				return;
			}
			int sequenceId = sequence.SequenceId;
			using (DbManager db = new DbManager(ConnectionProvider.DataProvider, ConnectionProvider.ConnectionString))
			{
				books = new BookBuffer<BookViewModel>(GetSeriesBooks(db, UserInfoProvider.CurrentUserId, sequenceId).ToList());
			}
		}

		/// <summary>
		/// The books of a series with the user's marks (this page's book list and the series books page).
		/// </summary>
		internal static IQueryable<BookViewModel> GetSeriesBooks(DbManager db, int userId, int sequenceId)
		{
			// The series test is an Any over BOOK_SEQUENCE. The query runs only when enumerated,
			// which LoadBooks does with ToList inside its connection.
			return VirtualFolderViewModel.GetBaseQuery(db, userId)
				.Where(b => db.GetTable<BookSequence>().Any(l => l.BookId == b.BookId && l.SequenceId == sequenceId));
		}

		/// <summary>
		/// Shows the books only while their series is still the selected one.
		/// </summary>
		private void OnBooksLoaded(SequenceViewModel sequence, BookBuffer<BookViewModel> books, CompletionHandler gate, RunWorkerCompletedEventArgs e)
		{
			gate.Stop();
			busyIndicator.IsBusy = false;
			if (e.Error != null)
			{
				throw new TargetInvocationException(e.Error);
			}
			// A result whose series is no longer selected is dropped. For example, if A is
			// selected and then B, and A's load finishes later, A's books are ignored.
			if (ReferenceEquals(SelectedSequence, sequence))
			{
				bookList.DataSource = books ?? BookViewModel.Empty;
			}
		}

		/// <summary>
		/// Going online needs the full counts, going offline the counts of the books at hand; each kind is loaded once
		/// per series list (loadFlags), and the filter is applied again once the counts are in.
		/// </summary>
		private void RefreshOnlineCounts(TaskScheduler scheduler)
		{
			// The hide flag is recomputed first, and every series re-raises Count before any new
			// counts arrive.
			hideUnavailableSequences = IsBookCountOutdated();
			lock (sequencesLock)
			{
				if (viewModels == null)
				{
					return;
				}
				using (viewModels.DeferRefresh())
				{
					NotifyPropertyChanged("SequencesView");
				}
			}
			Task task = null;
			if (NetworkStatusProvider.NetworkStatus == NetworkStatus.Online)
			{
				// Each kind of count is loaded at most once per series load, since
				// LoadSequencesWork resets the flags.
				if ((loadFlags & LoadFlags.AllBooksCounted) == 0)
				{
					task = CountAllBooksAsync();
				}
			}
			else if ((loadFlags & LoadFlags.LocalBooksCounted) == 0)
			{
				task = CountLocalBooksAsync();
			}
			if (task != null)
			{
				// With a counting task, the filter waits for the counts and runs on the captured
				// UI scheduler; without one, it runs at once.
				task.ContinueWith(t => UpdateFilter(), scheduler);
			}
			else
			{
				UpdateFilter();
			}
		}

		private Task CountAllBooksAsync()
		{
			return Task.Factory.StartNew(CountAllBooks);
		}

		private Task CountLocalBooksAsync()
		{
			return Task.Factory.StartNew(CountLocalBooks);
		}

		/// <summary>
		/// Подсчитывает общее количество книг в каждой серии.
		/// </summary>
		private void CountAllBooks()
		{
			using (DbManager db = new DbManager(ConnectionProvider.DataProvider, ConnectionProvider.ConnectionString))
			{
				var counts =
					from bookSequence in db.GetTable<BookSequence>()
					group bookSequence by bookSequence.SequenceId into sequenceGroup
					select new { SequenceId = sequenceGroup.Key, BookCount = sequenceGroup.Count() };

				foreach (var count in counts)
				{
					if (viewModelsSource.Contains(count.SequenceId))
					{
						SequenceViewModel sequence = viewModelsSource[count.SequenceId];
						// The previous Count is taken as the local books. For example, loaded
						// offline with 3 local books out of 5: OnlineCount becomes 2 and Count
						// becomes 5. Series without links get no row here and keep their values.
						sequence.OnlineCount = count.BookCount - sequence.Count;
						sequence.Count = count.BookCount;
					}
				}

				loadFlags |= LoadFlags.AllBooksCounted;
			}
		}

		/// <summary>
		/// Подсчитывает количество локально доступных книг в каждой серии.
		/// </summary>
		private void CountLocalBooks()
		{
			using (DbManager db = new DbManager(ConnectionProvider.DataProvider, ConnectionProvider.ConnectionString))
			{
				var counts =
					from bookSequence in db.GetTable<BookSequence>()
					join book in db.GetTable<BookInfo>() on bookSequence.BookId equals book.BookId
					where book.FileName != null || Entities.Linq.IsBookExists(db, book)
					group bookSequence by bookSequence.SequenceId into sequenceGroup
					select new { SequenceId = sequenceGroup.Key, BookCount = sequenceGroup.Count() };

				foreach (SequenceViewModel sequence in viewModelsSource)
				{
					// Every series is first treated as having no local books, and then those with
					// local books are corrected.
					sequence.OnlineCount = sequence.TotalCount;
				}

				foreach (var count in counts)
				{
					if (viewModelsSource.Contains(count.SequenceId))
					{
						SequenceViewModel sequence = viewModelsSource[count.SequenceId];
						// A series with 5 books of which 3 are local gets OnlineCount 2, so with
						// hiding on its Count shows 3. A series with no local books shows 0.
						sequence.OnlineCount = sequence.TotalCount - count.BookCount;
					}
				}

				loadFlags |= LoadFlags.LocalBooksCounted;
			}
		}
		#endregion Loading

		#region INavigableView members

		/// <summary>
		/// Цель навигации.
		/// </summary>
		public NavigationTarget Target
		{
			get
			{
				return navigationTarget;
			}
			set
			{
				// Setting the same target again does not repeat the navigation.
				if (!ReferenceEquals(navigationTarget, value))
				{
					navigationTarget = value;
					NavigateToTarget();
				}
			}
		}

		/// <summary>
		/// Активирует представление.
		/// </summary>
		public void Activate()
		{
			// A user change that arrived while inactive is applied here. The book list's commands
			// and the sidebar toggle are registered only while the page is active.
			isActive = true;
			if (summaryNeedsUpdate)
			{
				UpdateBookList();
				summaryNeedsUpdate = false;
			}
			bookList.RegisterCommands();
			MainWindow.ToggleSidebarCommand.RegisterCommand(toggleSidebarCommand);
		}

		/// <summary>
		/// Деактивирует представление.
		/// </summary>
		public void Deactivate()
		{
			isActive = false;
			bookList.UnregisterCommands();
			MainWindow.ToggleSidebarCommand.UnregisterCommand(toggleSidebarCommand);
		}

		/// <summary>
		/// Перезагружает список серий, если загрузка не выполняется.
		/// </summary>
		public void Refresh()
		{
			// Ignored while a load is running, since IsBusy stays true until the load completes.
			if (!busyIndicator.IsBusy)
			{
				LoadSequences();
			}
		}

		#endregion INavigableView

		#region IProvideCustomContentState members
		/// <summary>
		/// Возвращает объект, который содержит текущее состояние представления.
		/// </summary>
		/// <returns>Состояние представления.</returns>
		public CustomContentState GetContentState()
		{
			// Captures the page state for the navigation journal; Replay restores it.
			return new BooksBySeriesContentState(Filter, SelectedSequence, SelectedBook);
		}

		#endregion
		#region Обработчики значений текущей записи

		#region DataGridActiveRecordChanged
		void DataGridActiveRecordChanged(object sender, RecordActivatedEventArgs e)
		{
			// A record that is not a data record, or whose item is not a series, clears the
			// selection.
			DataRecord record = e.Record as DataRecord;
			SequenceViewModel sequence = record != null ? record.DataItem as SequenceViewModel : null;
			if (sequence != null)
			{
				SelectedSequence = sequence;
			}
			else
			{
				SelectedSequence = null;
			}
		}
		#endregion DataGridActiveRecordChanged
		#endregion Обработчики значений текущей записи

		#region Filtering

		/// <summary>
		/// Возвращает делегат, используемый для выбора элементов списка для отображения в соответствии с выбранной опцией.
		/// </summary>
		private Predicate<object> GetSequencesFilter()
		{
			// Null when hiding empty series is off, which shows every series.
			GeneralConfigSection generalConfig = ConfigManager.GetConfigSection<GeneralConfigSection>(GeneralConfigSection.SectionName);
			if (generalConfig.HideEmptySequences)
			{
				return IsSequenceAvailable;
			}
			return null;
		}

		/// <summary>
		/// Определяет, содержит ли серия книги или вложенные серии.
		/// </summary>
		private static bool IsSequenceAvailable(object item)
		{
			SequenceViewModel sequence = (SequenceViewModel)item;
			// Count follows the hide-unavailable setting, and ChildrenView.Count counts only
			// children that pass their own filter, so a series without books stays visible while
			// it has a visible child.
			return sequence.Count > 0 || sequence.ChildrenView.Count > 0;
		}

		/// <summary>
		/// A null rule lets every item through.
		/// </summary>
		private static bool MatchesAvailability(Predicate<object> availability, object item)
		{
			return availability == null || availability(item);
		}

		private static bool MatchesChildCriteria(Predicate<object> availability, ExpressionEvaluator evaluator, object item)
		{
			return MatchesAvailability(availability, item) && evaluator.Fit(item);
		}

		/// <summary>
		/// A top-level series shows when it matches itself, or when some of its children do.
		/// </summary>
		private static bool MatchesParentCriteria(Predicate<object> availability, ExpressionEvaluator evaluator, object item)
		{
			// Relies on each series' children filter already being set, which ApplyFilter does
			// before it sets this top-level filter.
			return MatchesChildCriteria(availability, evaluator, item) || ((SequenceViewModel)item).ChildrenView.Count > 0;
		}

		/// <summary>
		/// Обновляет фильтр серий.
		/// </summary>
		void ApplyFilter()
		{
			// Callers make sure viewModels is not null, since this method dereferences it
			// directly.
			lock (sequencesLock)
			{
				Predicate<object> bookAvailabilityFilter = GetSequencesFilter();
				if (ReferenceEquals(Filter, null))
				{
					foreach (SequenceViewModel n in viewModelsSource)
					{
						// The Filter setter passes the same rule down to every nested children
						// view.
						n.Filter = bookAvailabilityFilter;
					}
					
					using (viewModels.DeferRefresh())
					{
						viewModels.Filter = item => MatchesAvailability(bookAvailabilityFilter, item);
					}
				}
				else
				{
					ExpressionEvaluator evaluator = new ExpressionEvaluator(
						filterPropertyDescriptors,
						Filter,
						false);

					using (viewModels.DeferRefresh())
					{
						// Let's reset parent node filter to make the filtering of children faster
						viewModels.Filter = null;
					}

					// With the top-level filter cleared, this loop covers every series in the
					// view.
					foreach (SequenceViewModel sequence in viewModels)
					{
						// Each evaluation builds a new lambda, so the Filter setter's equality
						// check never skips it and the filter reaches every nested level.
						sequence.Filter = item => MatchesChildCriteria(bookAvailabilityFilter, evaluator, item);
					}

					using (viewModels.DeferRefresh())
					{
						// Set last, because MatchesParentCriteria reads the children views
						// filtered above.
						viewModels.Filter = item => MatchesParentCriteria(bookAvailabilityFilter, evaluator, item);
					}
				}
			}
		}
		#endregion Filtering

		/// <summary>
		/// Переходит к цели навигации, когда список серий загружен.
		/// </summary>
		private void NavigateToTarget()
		{
			if (null != navigationTarget)
			{
				// Runs now if the series are loaded; otherwise it waits in the queue for
				// OnSequencesLoaded.
				Action action = SelectTargetRecord;
				lock (sequencesLock)
				{
					if (viewModels != null)
					{
						action();
					}
					else
					{
						lock (pendingActionsLock)
						{
							pendingActions.Enqueue(action);
						}
					}
				}
			}
		}

		/// <summary>
		/// Обновляет текущую запись.
		/// </summary>
		private void SelectTargetRecord()
		{
			// The target's fragment holds the series id: "#42" loses its leading "#" and gives 42.
			// A fragment that is not a number is ignored.
			Uri targetUri = new Uri(App.BaseUri, navigationTarget.Uri);
			
			if (!string.IsNullOrEmpty(targetUri.Fragment))
			{
				int targetId;
				if (int.TryParse(targetUri.Fragment.Remove(0, 1), out targetId))
				{
					lock (sequencesLock)
					{
						// Only series visible in the top-level view are searched, so a series
						// hidden by the filter is not selected.
						foreach (SequenceViewModel n in viewModels)
						{
							if (n.SequenceId == targetId)
							{
								// false searches top-level records only.
								DataRecord info = dataGrid.GetRecordFromDataItem(n, false);
								dataGrid.SelectedItems.Records.Clear();
								dataGrid.ActiveRecord = info;
								break;
							}
						}
					}
				}
			}
		}

		#region Context Menu
		/// <summary>
		/// Commands are sorted by CommandCollectionHelper. Commands that provide their own commands
		/// become submenus built by the same method.
		/// </summary>
		private void AddContextMenuItems(ItemCollection items, IEnumerable<Lazy<ICommand, ICommandMetadataView>> commands)
		{
			foreach (Lazy<ICommand, ICommandMetadataView> lazyCommand in CommandCollectionHelper.Sort(commands))
			{
				ICommand command = lazyCommand.Value;
				MenuItem menuItem = new MenuItem();
				menuItem.Header = MetadataExtensions.FirstValue<string>(lazyCommand.Metadata.LabelTitle);
				menuItem.HeaderTemplate = MetadataExtensions.FirstValue<object>((object[])lazyCommand.Metadata.LabelTemplate) as DataTemplate;
				menuItem.Command = command;
				menuItem.CommandTarget = this;

				string imageSource = MetadataExtensions.FirstValue<string>(lazyCommand.Metadata.SmallImageSource);
				if (!string.IsNullOrEmpty(imageSource))
				{
					// Image paths in the metadata resolve against the application's pack URI.
					Uri baseUri = new Uri("pack://application:,,,/");
					Uri relativeUri = new Uri(imageSource, UriKind.Relative);
					Image image = new Image();
					image.Source = new BitmapImage(new Uri(baseUri, relativeUri));
					menuItem.Icon = image;
				}

				bool beginGroup = MetadataExtensions.FirstValue<bool>(lazyCommand.Metadata.BeginGroup);
				// A separator goes in only when items already exist, so a menu never starts with
				// one.
				if (beginGroup && items.Count > 0)
				{
					items.Add(new Separator());
				}

				// Each command receives the grid's active item as its parameter.
				Binding parameterBinding = new Binding("ActiveDataItem");
				parameterBinding.Source = dataGrid;
				menuItem.SetBinding(MenuItem.CommandParameterProperty, parameterBinding);
				items.Add(menuItem);

				ICommandProvider commandProvider = command as ICommandProvider;
				if (commandProvider != null)
				{
					AddContextMenuItems(menuItem.Items, commandProvider.Commands);
				}
			}
		}

		private void SequenceList_UpdateContextMenu()
		{
			ContextMenu contextMenu = new ContextMenu();
			AddContextMenuItems(contextMenu.Items, contextMenuCommands);
			// An empty menu does not replace the current one.
			if (contextMenu.Items.Count > 0)
			{
				dataGrid.ContextMenu = contextMenu;
			}
		}
		#endregion Context Menu

		#region XamDataGrid Event Handling

		private void dataGrid_ExecutingCommand(object sender, ExecutingCommandEventArgs e)
		{
			// Next and previous record commands are cancelled and marked handled, so the grid does
			// not move through them.
			if (e.Command == DataPresenterCommands.RecordNext || e.Command == DataPresenterCommands.RecordPrevious)
			{
				e.Cancel = true;
				e.Handled = true;
			}
		}

		private void dataGrid_AssigningFieldLayoutToItem(object sender, AssigningFieldLayoutToItemEventArgs e)
		{
			SequenceViewModel sequence = e.Item as SequenceViewModel;
			// Nested series shown under a parent, rather than in the top-level list, get the child
			// field layout.
			if (sequence != null && sequence.ParentId.HasValue && !ReferenceEquals(e.ContainingList, viewModels))
			{
				e.FieldLayout = dataGrid.FieldLayouts["FilterPresetsFieldLayout"];
			}
		}

		#region xamDataGrid_InitializedFieldLayout
		void xamDataGrid_FieldLayoutInitialized(object sender, FieldLayoutInitializedEventArgs e)
		{
			// The filter expression layout is the source for the others and is skipped.
			if (object.Equals(filterExpressionField, e.FieldLayout))
			{
				return;
			}
			
			FieldLayout sourceFieldLayout = e.FieldLayout;
			List<Field> sourceFields = filterExpressionField.Fields.Where(f => f.VisibilityResolved == Visibility.Visible).ToList();
			List<Field> destinationFields = sourceFieldLayout.Fields.Where(f => f.VisibilityResolved == Visibility.Visible).ToList();

			// Visible fields are paired by position. With 3 visible source fields and 4 visible
			// destination fields, the first 3 are bound and the 4th is left as it is.
			int fieldsCount = System.Math.Min(sourceFields.Count, destinationFields.Count);
			for (int n = 0; n < fieldsCount; ++n)
			{
				// Fixed widths and resizing are turned off before the width is bound to the source
				// field.
				destinationFields[n].Settings.CellWidth = 0;
				destinationFields[n].Settings.LabelWidth = 0;
				destinationFields[n].Settings.AllowResize = false;

				// Cell width follows the corresponding field of the parent layout
				BindingOperations.SetBinding(destinationFields[n].Settings, FieldSettings.CellWidthProperty, new Binding { Path = new PropertyPath("CellWidth"), Source = sourceFields[n] });
				// Visibility follows the corresponding field of the parent layout
				BindingOperations.SetBinding(destinationFields[n], Field.VisibilityProperty, new Binding("VisibilityResolved") { Source = sourceFields[n] });
			}
		}
		#endregion xamDataGrid_InitializedFieldLayout

		#region LabelPresenter_SizeChanged
		private void OnLabelPresenterSizeChanged(object sender, SizeChangedEventArgs e)
		{
			LabelPresenter lp = sender as LabelPresenter;
			if (lp != null)
			{
				// Differences of 1 pixel or less are ignored, so the label width is not reset for
				// rounding-level changes.
				double diff = Math.Abs(lp.Field.Settings.LabelWidth - lp.ActualWidth);
				if (diff > 1)
				{
					// A label in the first column at exactly this width leaves the setting
					// unchanged.
					if (lp.Field.ActualPosition.Column == 0 && lp.ActualWidth == 89)
					{
						return;
					}

					lp.Field.Settings.LabelWidth = lp.ActualWidth;
				}
			}
		}
		#endregion LabelPresenter_SizeChanged

		#endregion XamDataGrid Event Handling

		#region Стандартные команды

		#region CopySerieTitleExecuted
		private void CopySerieTitleExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// Works only while the grid has keyboard focus, so the command does nothing elsewhere
			// on the page.
			if (dataGrid.IsKeyboardFocusWithin)
			{
				DataRecord record = dataGrid.ActiveRecord as DataRecord;
				SequenceViewModel sequence = record != null ? record.DataItem as SequenceViewModel : null;
				if (sequence != null)
				{
					Clipboard.SetText(sequence.SequenceName);
				}
			}
		}
		#endregion CopySerieTitleExecuted

		#region ShowBooksExecuted
		private void ShowBooksExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			SequenceViewModel sequence = SelectedSequence;
			if (sequence != null)
			{
				// Opens the series' own books page and passes the view model as the navigation
				// entity.
				Navigation.Navigate(new NavigationEntity(new Uri("/BooksBySeries-ex.xaml", UriKind.Relative), sequence));
			}
		}
		#endregion ShowBooksExecuted

		#region AddEmptyBookExecuted
		private void AddEmptyBookExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			AddEmptyBook.Execute(ConnectionProvider, Navigation, SelectedSequence);
		}

		private void AddEmptyBook_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Disabled without a selected series or when the database is read-only.
			e.CanExecute = SelectedSequence != null && !DatabaseInfoProvider.IsReadOnly;
		}
		#endregion AddEmptyBookExecuted

		#region CommandBinding_CanExecute
		private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Without a selection, CanExecute stays at its default, false.
			SequenceViewModel sequence = SelectedSequence;
			if (sequence != null)
			{
				e.CanExecute = true;
			}
		}
		#endregion CommandBinding_CanExecute
		#endregion Стандартные команды

		#region Data Classes
		/// <summary>
		/// Maps the BOOK table's columns.
		/// </summary>
		[Table(Name = "BOOK")]
		private sealed class BookRow
		{
			[Column(CanBeNull = false, Name = "BOOKID", IsPrimaryKey = true, IsDbGenerated = true)]
			public int BookId { get; set; }

			[Column(Name = "TEXT")]
			public byte[] Text { get; set; }

			[Column(Name = "FILENAME")]
			public string FileName { get; set; }

			[Column(Name = "EXT")]
			public string Extension { get; set; }

			public int OnlineBookCount { get; set; }
		}

		/// <summary>
		/// Maps to the SEQUENCES table and adds BookCount to the series columns.
		/// </summary>
		[Table(Name = "SEQUENCES")]
		private sealed class SequenceRow : Entities.SequenceInfo
		{
			public int BookCount { get; set; }
		}

		/// <summary>
		/// Contains and the indexer take a SequenceId, which is how the handlers above look series
		/// up.
		/// </summary>
		private sealed class SequenceLookup : KeyedItemCollection<int, SequenceViewModel>
		{
			protected override int GetKeyForItem(SequenceViewModel item)
			{
				return item.SequenceId;
			}
		}

		/// <summary>
		/// Связь книги с серией.
		/// </summary>
		[Table(Name = "BOOK_SEQUENCE")]
		public class BookSequence
		{
			/// <summary>
			/// One row per link between a book and a series; the counts group these rows by
			/// SequenceId.
			/// </summary>
			[Column(CanBeNull = false, Name = "BOOKID")]
			public int BookId { get; set; }

			[Column(CanBeNull = false, Name = "SEQUENCEID")]
			public int SequenceId { get; set; }

			[Column(Name = "SEQNUMBER")]
			public string SequenceNumber { get; set; }

			[Column(Name = "OnlineBookCount")]
			public int OnlineBookCount { get; set; }
		}

		/// <summary>
		/// Модель представления серии.
		/// </summary>
		private partial class SequenceViewModel : Entities.SequenceInfo, INotifyPropertyChanged, IWeakEventListener
		{
			/// <summary>
			/// count holds all books loaded for the series; onlineCount holds how many of them are
			/// not at hand, as set by the counting methods.
			/// </summary>
			private readonly BooksBySeries view;
			private int count;
			private int onlineCount;
			private readonly ObservableCollection<SequenceViewModel> children;
			private volatile ListCollectionView childrenView;
			private int nestingLevel;
			private readonly object childrenViewLock = new object();

			public SequenceViewModel(BooksBySeries view)
			{
				this.view = view;
				children = new ObservableCollection<SequenceViewModel>();
				// A weak listener, so the page's PropertyChanged does not keep view models alive
				// after the series list is replaced.
				PropertyChangedEventManager.AddListener(view, this, "SequencesView");
			}

			/// <summary>
			/// A view model of a series added to the library.
			/// </summary>
			public SequenceViewModel(BooksBySeries view, Entities.SequenceInfo sequence)
				: this(view)
			{
				// Copies the id, the name and the parent; the count starts at 0.
				SequenceId = sequence.SequenceId;
				SequenceName = sequence.SequenceName;
				ParentId = sequence.ParentId;
			}

			public event PropertyChangedEventHandler PropertyChanged;

			/// <summary>
			/// Turns the page's SequencesView notification into a Count change, so the grid
			/// re-reads Count after the hide flag changes.
			/// </summary>
			public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
			{
				if (managerType == typeof(PropertyChangedEventManager))
				{
					PropertyChangedEventArgs args = e as PropertyChangedEventArgs;
					if (args != null && args.PropertyName != null)
					{
						if (args.PropertyName == "SequencesView")
						{
							NotifyPropertyChanged("Count");
						}
					}
				}
				return true;
			}

			/// <summary>
			/// With hiding on, available books are count minus onlineCount, floored at 0: 5 and 2
			/// give 3, and 5 and 7 give 0.
			/// </summary>
			[Column(Name = "BOOKCOUNT")]
			public int Count
			{
				get
				{
					if (view != null && view.HideUnavailableItems)
					{
						return Math.Max(0, count - onlineCount);
					}
					return count;
				}
				set
				{
					// Notifies only on an actual change.
					if (count != value)
					{
						count = value;
						NotifyPropertyChanged("Count");
					}
				}
			}

			/// <summary>
			/// All the series' books, whether or not unavailable ones are hidden.
			/// </summary>
			public int TotalCount
			{
				get { return count; }
			}

			public int OnlineCount
			{
				get
				{
					return onlineCount;
				}
				set
				{
					if (onlineCount != value)
					{
						// Count depends on onlineCount, so both changes are raised.
						onlineCount = value;
						NotifyPropertyChanged("OnlineCount");
						NotifyPropertyChanged("Count");
					}
				}
			}

			public IList<SequenceViewModel> Children
			{
				get
				{
					return children;
				}
			}

			public ListCollectionView ChildrenView
			{
				get
				{
					// Created lazily with double-checked locking; volatile makes the created view
					// visible to other threads.
					if (childrenView == null)
					{
						lock (childrenViewLock)
						{
							if (childrenView == null)
							{
								childrenView = new ListCollectionView(children);
							}
						}
					}
					return childrenView;
				}
			}

			public Predicate<object> Filter
			{
				get
				{
					return childrenView.Filter;
				}
				set
				{
					ListCollectionView collectionView = ChildrenView;
					// Equal delegates, such as two IsSequenceAvailable method groups, return early
					// without walking the children.
					if (collectionView.Filter == value)
					{
						return;
					}
					// Children get the filter before this view, because IsSequenceAvailable reads
					// the children's own filtered counts.
					foreach (SequenceViewModel child in children)
					{
						child.Filter = value;
					}
					using (collectionView.DeferRefresh())
					{
						collectionView.Filter = value;
					}
				}
			}

			[Localizable(false)]
			[NotifyProperty]
			private void NotifyPropertyChanged(string propertyName)
			{
				PropertyChangedEventHandler handler = PropertyChanged;
				if (handler != null)
				{
					handler(this, new PropertyChangedEventArgs(propertyName));
				}
			}

			public int NestingLevel
			{
				get
				{
					return nestingLevel;
				}
				set
				{
					if (nestingLevel != value)
					{
						nestingLevel = value;
						// Each child's level is one more than its parent's, so a parent at 1 gives
						// its children 2 and their children 3.
						foreach (SequenceViewModel child in children)
						{
							child.NestingLevel = nestingLevel + 1;
						}
						NotifyPropertyChanged("NestingLevel");
					}
				}
			}
		}
		#endregion Data Classes
	}
}
