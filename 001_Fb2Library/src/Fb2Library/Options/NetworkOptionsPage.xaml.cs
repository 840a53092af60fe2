/*
 * Network options page for proxy settings, the downloads folder and each online library's download
 * mirrors. After MEF has set the config manager and container, OnImportsSatisfied reads the
 * network section and wraps it twice: once for its proxy element and once for the whole section.
 * It also builds a fixed list of online libraries and makes the first one's settings current in
 * LibrarySettings. Grid events keep SelectedEntry in step with the active mirror record, and the
 * mirror commands edit the Mirrors list of that current library. AcceptChanges commits every
 * wrapper at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using Fb2Library.Config;
using Fb2Library.Dialogs;
using Fb2Library.Logic;
using Fb2Library.Properties;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;

// ReSharper disable once CheckNamespace
namespace Fb2Library.Options
{
	[ExportOptionPage("/Options/NetworkOptionsPage.xaml", "NetworkOptionsPage_CategoryName", Position = 1,
		OptionsGroup = typeof(NetworkOptionsGroup), ResourceType = typeof(Strings))]
	public partial class NetworkOptionsPage : Page, IOptionsPage, IPartImportsSatisfiedNotification
	{
		#region Commands
		/// <summary>
		/// Static routed commands owned by this page type; the Executed and CanExecute handlers
		/// below decide what each one does and when it is available.
		/// </summary>
		public static readonly RoutedCommand EditFolderCommand = new RoutedCommand(
			"EditFolderCommand", typeof(NetworkOptionsPage));

		public static readonly RoutedCommand AddDownloadMirrorCommand = new RoutedCommand(
			"AddDownloadMirrorCommand", typeof(NetworkOptionsPage));

		public static readonly RoutedCommand EditDownloadMirrorCommand = new RoutedCommand(
			"EditDownloadMirrorCommand", typeof(NetworkOptionsPage));

		public static readonly RoutedCommand RemoveDownloadMirrorCommand = new RoutedCommand(
			"RemoveDownloadMirrorCommand", typeof(NetworkOptionsPage));

		public static readonly RoutedCommand EnableDownloadMirrorCommand = new RoutedCommand(
			"EnableDownloadMirrorCommand", typeof(NetworkOptionsPage));

		public static readonly RoutedCommand DisableDownloadMirrorCommand = new RoutedCommand(
			"DisableDownloadMirrorCommand", typeof(NetworkOptionsPage));

		public static readonly RoutedCommand MoveMirrorUpCommand = new RoutedCommand(
			"MoveMirrorUpCommand", typeof(NetworkOptionsPage));

		public static readonly RoutedCommand MoveMirrorDownCommand = new RoutedCommand(
			"MoveMirrorDownCommand", typeof(NetworkOptionsPage));
		#endregion
		#region Dependency properties
		public static readonly DependencyProperty HttpProxySettingsProperty = DependencyProperty.Register(
			"HttpProxySettings", typeof(ProxySettingsWrapper), typeof(NetworkOptionsPage),
			new UIPropertyMetadata(null));

		public static readonly DependencyProperty NetworkConfigProperty = DependencyProperty.Register(
			"NetworkConfig", typeof(NetworkConfigSectionWrapper), typeof(NetworkOptionsPage),
			new UIPropertyMetadata(null));

		/// <summary>
		/// Public identifier of a read-only property; the static constructor copies it from the
		/// key, so only code holding the key can set the value.
		/// </summary>
		public static readonly DependencyProperty OnlineLibrariesProperty;
		/// <summary>
		/// Static initializers run in textual order before the static constructor body, so this key
		/// is registered by the time it is read there.
		/// </summary>
		private static readonly DependencyPropertyKey OnlineLibrariesPropertyKey = DependencyProperty.RegisterReadOnly(
			"OnlineLibraries", typeof(IEnumerable), typeof(NetworkOptionsPage),
			new UIPropertyMetadata(null));

		public static readonly DependencyProperty LibrarySettingsProperty = DependencyProperty.Register(
			"LibrarySettings", typeof(ConfigSectionWrapper), typeof(NetworkOptionsPage),
			new UIPropertyMetadata(null));

		/// <summary>
		/// The change callback forces a command requery, so buttons whose CanExecute depends on the
		/// selection refresh at once.
		/// </summary>
		public static readonly DependencyProperty SelectedEntryProperty = DependencyProperty.Register(
			"SelectedEntry", typeof(DownloadMirrorElementWrapper), typeof(NetworkOptionsPage),
			new UIPropertyMetadata(null, OnPropertyChanged));

		#endregion

		#region Fields
		private IConfigManager manager;
		private CompositionContainer container;
		/// <summary>
		/// Filled once in OnImportsSatisfied; AcceptChanges walks it, so it must be set before
		/// changes are accepted.
		/// </summary>
		private List<OnlineLibrarySettings> OnlineLibrariesSettings;
		/// <summary>
		/// Found by reflection on a non-public framework field; it stays null if that field is not
		/// found, and the code that uses it is then skipped.
		/// </summary>
		private static readonly DependencyProperty NavigationServiceHostProperty;
		#endregion

		#region Constructor
		static NetworkOptionsPage()
		{
			OnlineLibrariesProperty = OnlineLibrariesPropertyKey.DependencyProperty;

			// Looks for a non-public static field on NavigationService; a null result leaves the
			// property unset instead of throwing.
			FieldInfo fi = typeof(NavigationService).GetField(
				"NavigationServiceProperty", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.GetField);
			if (null != fi)
				NavigationServiceHostProperty = fi.GetValue(null) as DependencyProperty;
		}
		#endregion

		public NetworkOptionsPage()
		{
			InitializeComponent();
		}

		#region Properties
		/// <summary>
		/// Setter-only import; MEF assigns it before calling OnImportsSatisfied, which reads config
		/// sections through it.
		/// </summary>
		[Import]
		protected IConfigManager Manager
		{
			set { manager = value; }
		}

		/// <summary>
		/// Setter-only import; used to compose the folder dialog so that dialog's own imports are
		/// satisfied.
		/// </summary>
		[Import]
		protected CompositionContainer Container
		{
			set { container = value; }
		}

		public ProxySettingsWrapper HttpProxySettings
		{
			get { return (ProxySettingsWrapper)GetValue(HttpProxySettingsProperty); }
			set { SetValue(HttpProxySettingsProperty, value); }
		}

		public NetworkConfigSectionWrapper NetworkConfig
		{
			get { return (NetworkConfigSectionWrapper)GetValue(NetworkConfigProperty); }
			set { SetValue(NetworkConfigProperty, value); }
		}

		public IEnumerable OnlineLibraries
		{
			get { return ((IEnumerable)GetValue(OnlineLibrariesProperty)); }
		}

		public ConfigSectionWrapper LibrarySettings
		{
			get { return (ConfigSectionWrapper)GetValue(LibrarySettingsProperty); }
			set { SetValue(LibrarySettingsProperty, value); }
		}
		public DownloadMirrorElementWrapper SelectedEntry
		{
			get { return (DownloadMirrorElementWrapper)GetValue(SelectedEntryProperty); }
			set { SetValue(SelectedEntryProperty, value); }
		}
		#endregion
		#region Overriden methods
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			// Runs after base initialization, when the named password box from markup exists, and
			// clears that property on it only if reflection found the field.
			if (null != NavigationServiceHostProperty)
				proxyPasswordBox.SetValue(NavigationServiceHostProperty, null);
		}

		#endregion
		#region Event handlers
		public void OnImportsSatisfied()
		{
			// One section instance feeds both wrappers: the proxy wrapper gets its HttpProxy
			// element, the other wrapper gets the whole section.
			NetworkConfigSection netConfig = manager.GetConfigSection<NetworkConfigSection>(NetworkConfigSection.Name);

			HttpProxySettings = new ProxySettingsWrapper(netConfig.HttpProxy);
			NetworkConfig = new NetworkConfigSectionWrapper(netConfig);

			#region Libraries
			// List order matters: the first entry's settings become LibrarySettings, the section
			// that all mirror commands edit.
			OnlineLibrariesSettings = new List<OnlineLibrarySettings>()
			{
				new OnlineLibrarySettings
				{
					Image = "Flibusta.ico",
					Title = "Flibusta",
					Settings = new OnlineLibraryConfigWrapper(
						manager.GetConfigSection<OnlineLibraryConfigSection>(FlibustaDownloader.SectionName))
				},
				new OnlineLibrarySettings
				{
					Image = "LibRusEc.ico",
					Title = "LibRusEc",
					Settings = new OnlineLibraryConfigWrapper(
						manager.GetConfigSection<OnlineLibraryConfigSection>(LibRusEcDownloader.SectionName))
				}
			};

			// The mirror handlers cast this value to OnlineLibraryConfigWrapper, and every entry
			// built above holds that type.
			LibrarySettings = (from entry in OnlineLibrariesSettings select entry.Settings).FirstOrDefault();

			// Set through the key because OnlineLibraries has no public setter.
			SetValue(OnlineLibrariesPropertyKey, OnlineLibrariesSettings);
			#endregion
		}

		public void AcceptChanges()
		{
			// The proxy wrapper, the network section's wrapper and every library wrapper are
			// accepted in one pass, so all edits on the page are committed together; Union also
			// drops a wrapper that appears twice, so none is accepted twice.
			foreach (ConfigSectionWrapper settings in new ConfigSectionWrapper[] { HttpProxySettings, NetworkConfig }
				.Union(from entry in OnlineLibrariesSettings select entry.Settings))
			{
				if (null != settings)
					settings.AcceptChanges();
			}
		}

		public void RejectChanges()
		{
			// Никаких специальных действий по отмене не требуется.
		}

		/// <summary>
		/// PasswordBox.Password is not a dependency property and cannot be bound, so each change is
		/// copied by hand into the wrapper as plain text.
		/// </summary>
		private void ProxyPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
		{
			HttpProxySettings.PlainTextPassword = proxyPasswordBox.Password;
		}

		/// <summary>
		/// The dialog is added to the container through a batch before Show so its imports are
		/// filled. Result is read right after Show returns. The path is written back only if the
		/// chosen button's value equals the Ok result; a null ButtonData or any other button keeps
		/// the old path.
		/// </summary>
		private void EditFolderCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			FoldersEditorDialog dlg = new FoldersEditorDialog();
			dlg.Owner = this;
			dlg.Label = Strings.NetworkOptionsPage_DownloadFolderEditorLabel;
			dlg.SelectedPath = NetworkConfig.DownloadsPathValue;
			CompositionBatch batch = new CompositionBatch();
			batch.AddPart(dlg);
			container.Compose(batch);
			dlg.Show();
			TaskDialogButtonData result = dlg.Result.ButtonData;
			if (null != result && (int)TaskDialogSimpleResult.Ok == result.Value)
				NetworkConfig.DownloadsPathValue = dlg.SelectedPath;
		}

		/// <summary>
		/// Executes the edit command with the active record's item as parameter and a null target,
		/// so the command routes from the element that has keyboard focus. The edit handler ignores
		/// any item that is not a mirror wrapper.
		/// </summary>
		private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			DataRecord dr = librariesGrid.ActiveRecord as DataRecord;
			if (null != dr)
				EditDownloadMirrorCommand.Execute(dr.DataItem, null);
		}

		/// <summary>
		/// Only a data record whose item is a mirror wrapper becomes the selection. Any other
		/// record clears SelectedEntry, which disables the selection-based commands.
		/// </summary>
		private void DataGrid_RecordActivated(object sender, RecordActivatedEventArgs e)
		{
			DataRecord dr = e.Record as DataRecord;
			if (null != dr)
			{
				DownloadMirrorElementWrapper mirror = dr.DataItem as DownloadMirrorElementWrapper;
				if (null != mirror)
				{
					SelectedEntry = mirror;
					return;
				}
			}
			SelectedEntry = null;
		}

		/// <summary>
		/// A fresh element is shown in the editor and added to the current library's mirrors only
		/// on OK; Cancel drops it.
		/// </summary>
		private void CommandBindingAddDownloadMirror_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			DownloadMirrorElementWrapper item = new DownloadMirrorElementWrapper(new MirrorConfigElement());

			DownloadMirrorEditor dlg = new DownloadMirrorEditor();
			dlg.Owner = this;
			dlg.DataContext = item;
			dlg.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.OK));
			dlg.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));
			dlg.Show();
			if (TaskDialogButtons.OK == dlg.Result.StandardButton)
			{
				OnlineLibraryConfigWrapper cfg = ((OnlineLibraryConfigWrapper)LibrarySettings);

				// An empty URL is stored as it is. A non-absolute URL is retried with the http
				// scheme and delimiter in front, so a bare host name with a path is stored as an
				// absolute http URL in Uri's string form. If both parses fail, the typed text is
				// kept.
				if (!String.IsNullOrEmpty(item.Url))
				{
					Uri url;
					if (!Uri.TryCreate(item.Url, UriKind.Absolute, out url))
					{
						if (Uri.TryCreate(Uri.UriSchemeHttp + Uri.SchemeDelimiter + item.Url, UriKind.Absolute, out url))
							item.Url = url.ToString();
					}
				}

				cfg.Mirrors.Add(item);
			}
		}

		/// <summary>
		/// The editor is bound to a snapshot rather than to the item itself, and AcceptChanges is
		/// called on that snapshot only when OK is chosen.
		/// </summary>
		private void EditDownloadMirrorCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			DownloadMirrorElementWrapper item = e.Parameter as DownloadMirrorElementWrapper;
			if (null != item)
			{
				DownloadMirrorElementWrapper edited = (DownloadMirrorElementWrapper)item.CreateSnapshot();

				DownloadMirrorEditor dlg = new DownloadMirrorEditor();
				dlg.Owner = this;
				dlg.DataContext = edited;
				dlg.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.OK));
				dlg.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));
				dlg.Show();
				if (TaskDialogButtons.OK == dlg.Result.StandardButton)
					edited.AcceptChanges();
			}
		}

		private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CommandManager.InvalidateRequerySuggested();
		}

		/// <summary>
		/// Remove, move-up, enable and disable all require a selection, and OnPropertyChanged makes
		/// them requery when it changes.
		/// </summary>
		private void RemoveDownloadMirrorCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = null != SelectedEntry;
		}

		/// <summary>
		/// The mirror is removed only after the user answers Yes in a warning dialog; No leaves the
		/// list unchanged.
		/// </summary>
		private void RemoveDownloadMirrorCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			DownloadMirrorElementWrapper selected = SelectedEntry;
			if (null != selected)
			{
				OnlineLibraryConfigWrapper cfg = ((OnlineLibraryConfigWrapper)LibrarySettings);

				if (TaskDialogButtons.Yes == TaskDialog.Show(
					this, Strings.ExternalToolsOptionsPage_RemoveMenuEntryDialogHeader,
					Strings.ExternalToolsOptionsPage_RemoveMenuEntryDialogContent,
					Strings.TaskDialog_CheckBoxLabel, TaskDialogButtons.No | TaskDialogButtons.Yes,
					TaskDialogIcon.Warning)
						.StandardButton)
					cfg.Mirrors.Remove(SelectedEntry);
			}
		}

		private void EnableDownloadMirrorCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Enable and disable exclude each other: only one of them is available for a given
			// selected mirror.
			e.CanExecute = (null != SelectedEntry) && !SelectedEntry.IsEnabled;
		}

		private void EnableDownloadMirrorCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			DownloadMirrorElementWrapper selected = SelectedEntry;
			if (null != selected)
				selected.IsEnabled = true;
		}

		private void DisableDownloadMirrorCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (null != SelectedEntry) && SelectedEntry.IsEnabled;
		}

		private void DisableDownloadMirrorCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			DownloadMirrorElementWrapper selected = SelectedEntry;
			if (null != selected)
				selected.IsEnabled = false;
		}

		private void MoveMirrorUpCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = null != SelectedEntry;
		}

		/// <summary>
		/// Moves the selected mirror one step up and wraps around. With 3 mirrors, index 0 gives
		/// target -1, which becomes 2, so the first mirror moves to the end. IndexOf returns -1 for
		/// a mirror not in the list, and nothing moves.
		/// </summary>
		private void MirrorMirrorUpCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			DownloadMirrorElementWrapper selected = SelectedEntry;
			if (null != selected)
			{
				OnlineLibraryConfigWrapper cfg = ((OnlineLibraryConfigWrapper)LibrarySettings);

				int index = cfg.Mirrors.IndexOf(selected);
				if (0 <= index)
				{
					int target = index - 1;
					if (0 > target)
						target = cfg.Mirrors.Count - 1;

					cfg.Mirrors.Move(index, target);
				}
			}
		}

		/// <summary>
		/// Moves one step down and wraps around. With 3 mirrors, index 2 gives target 3, which is
		/// not below Count, so the target becomes 0 and the last mirror moves to the front.
		/// </summary>
		private void MirrorMirrorDownCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			DownloadMirrorElementWrapper selected = SelectedEntry;
			if (null != selected)
			{
				OnlineLibraryConfigWrapper cfg = ((OnlineLibraryConfigWrapper)LibrarySettings);

				int index = cfg.Mirrors.IndexOf(selected);
				if (0 <= index)
				{
					int target = index + 1;
					if (target >= cfg.Mirrors.Count)
						target = 0;

					cfg.Mirrors.Move(index, target);
				}
			}
		}
		#endregion
	}

	#region Данные о подключаемых библиотеках
	/// <summary>
	/// One row of the online libraries list: an icon file name, a display title and the wrapped
	/// config section that AcceptChanges commits.
	/// </summary>
	internal sealed class OnlineLibrarySettings
	{
		#region Public properties
		/// <summary>
		/// Marked non-localizable because the value is a resource file name, not text shown to the
		/// user.
		/// </summary>
		[Localizable(false)]
		public String Image { get; set; }

		public String Title { get; set; }

		public ConfigSectionWrapper Settings { get; set; }
		#endregion
	}
	#endregion
}
