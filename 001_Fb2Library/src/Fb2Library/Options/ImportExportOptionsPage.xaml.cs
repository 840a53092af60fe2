/*
 * Backs the import/export options page. Once MEF fills its imports, it wraps the imports config
 * section for binding and builds a genre list grouped by section. Five folder settings share one
 * routed command, EditFolderCommand, whose string parameter picks an entry in a map of label,
 * getter and setter delegates. The command handler opens a folder editor dialog composed through
 * the imported container. It writes the chosen path back only when the dialog returns button value
 * 1, and AcceptChanges commits the wrapper.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Data.Filtering;
using Fb2Library.Config;
using Fb2Library.Dialogs;
using Fb2Library.Properties;
using Fb2Library.Services;
namespace Fb2Library.Options
{
	/// <summary>
	/// Interaction logic for ImportExportOptionsPage.xaml
	/// </summary>
	[ExportOptionPage("/Options/ImportExportOptionsPage.xaml", "ImportExportOptionsPage_CategoryName", Position = 1, OptionsGroup = typeof(ImportExportOptionsGroup), ResourceType = typeof(Strings)), GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	public partial class ImportExportOptionsPage : Page, IOptionsPage, IPartImportsSatisfiedNotification
	{
		/// <summary>
		/// Bindable wrapper of the imports section, which is null until OnImportsSatisfied assigns
		/// it.
		/// </summary>
		public static readonly DependencyProperty ImportsConfigProperty = DependencyProperty.Register("ImportsConfig", typeof(ImportsConfigSectionWrapper), typeof(ImportExportOptionsPage), new UIPropertyMetadata(null));

		/// <summary>
		/// Lets one handler edit any folder setting: the key picks the label and the delegates that
		/// read and write that setting.
		/// </summary>
		private readonly IDictionary<string, ImportExportOptionsPage.FolderOption> _pathAliasMap;

		private IConfigManager _manager;

		/// <summary>
		/// Used to compose each folder dialog so that the dialog's own imports are filled before it
		/// is shown.
		/// </summary>
		private CompositionContainer _container;

		/// <summary>
		/// Source of the Genres view, and its items are copied into a list when the imports are
		/// satisfied.
		/// </summary>
		private GroupCatalog _genreTable;

		/// <summary>
		/// Executed by OnEditFolderExecuted, with the folder key passed as the command parameter.
		/// </summary>
		public static readonly RoutedUICommand EditFolderCommand = new RoutedUICommand("EditFolder", "EditFolderCommand", typeof(ImportExportOptionsPage));

		public event PropertyChangedEventHandler PropertyChanged;

		public ImportExportOptionsPage()
		{
			this.InitializeComponent();
			// The keys are the EditFolderCommand parameters of the page's folder buttons.
			this._pathAliasMap = new Dictionary<string, ImportExportOptionsPage.FolderOption>
			{
				{ "BadPath", new ImportExportOptionsPage.FolderOption { Label = Strings.ImportExportOptionsPage_BadPathLabel, GetValue = c => c.BadPathValue, SetValue = (c, v) => c.BadPathValue = v } },
				{ "TempPath", new ImportExportOptionsPage.FolderOption { Label = Strings.ImportExportOptionsPage_TempPathLabel, GetValue = c => c.TempPathValue, SetValue = (c, v) => c.TempPathValue = v } },
				{ "SourcesPath", new ImportExportOptionsPage.FolderOption { Label = Strings.ImportExportOptionsPage_SourcePathLabel, GetValue = c => c.SourcesPathValue, SetValue = (c, v) => c.SourcesPathValue = v } },
				{ "DupesPath", new ImportExportOptionsPage.FolderOption { Label = Strings.ImportExportOptionsPage_DupesPathLabel, GetValue = c => c.DupesPathValue, SetValue = (c, v) => c.DupesPathValue = v } },
				{ "OldPath", new ImportExportOptionsPage.FolderOption { Label = Strings.ImportExportOptionsPage_OldPathLabel, GetValue = c => c.OldPathValue, SetValue = (c, v) => c.OldPathValue = v } }
			};
		}

		[Import(typeof(IConfigManager))]
		protected IConfigManager Manager
		{
			set
			{
				this._manager = value;
			}
		}

		[Import(typeof(CompositionContainer))]
		protected CompositionContainer Container
		{
			set
			{
				this._container = value;
			}
		}

		[Import(typeof(GroupCatalog))]
		private GroupCatalog GenreTable
		{
			set
			{
				this._genreTable = value;
			}
		}

		/// <summary>
		/// Has no default value, and nothing in this class assigns it.
		/// </summary>
		public static readonly DependencyProperty FilterCriteriaProperty = DependencyProperty.Register("FilterCriteria", typeof(CriteriaOperator), typeof(ImportExportOptionsPage), new UIPropertyMetadata(null));

		/// <summary>
		/// Registered read-only, so outside code can read Genres but only the page can set it
		/// through this key.
		/// </summary>
		private static readonly DependencyPropertyKey GenresPropertyKey = DependencyProperty.RegisterReadOnly("Genres", typeof(CollectionView), typeof(ImportExportOptionsPage), new UIPropertyMetadata(null));

		public static readonly DependencyProperty GenresProperty = ImportExportOptionsPage.GenresPropertyKey.DependencyProperty;

		public CriteriaOperator FilterCriteria
		{
			get
			{
				return (CriteriaOperator)base.GetValue(ImportExportOptionsPage.FilterCriteriaProperty);
			}
			set
			{
				base.SetValue(ImportExportOptionsPage.FilterCriteriaProperty, value);
			}
		}

		/// <summary>
		/// Each factory creates a new export service on demand and exposes its metadata without
		/// creating an instance.
		/// </summary>
		[ImportMany]
		public IEnumerable<ExportFactory<IExportService, IExportServiceMetadata>> ExportServices
		{
			get;
			set;
		}

		public ImportsConfigSectionWrapper ImportsConfig
		{
			get
			{
				return (ImportsConfigSectionWrapper)base.GetValue(ImportExportOptionsPage.ImportsConfigProperty);
			}
			set
			{
				base.SetValue(ImportExportOptionsPage.ImportsConfigProperty, value);
			}
		}

		public CollectionView Genres
		{
			get
			{
				return (CollectionView)base.GetValue(ImportExportOptionsPage.GenresProperty);
			}
		}

		[Localizable(false)]
		protected void NotifyPropertyChanged(string propertyName)
		{
			// Copying the delegate first means that a handler removed on another thread between
			// the check and the call cannot lead to a null call.
			PropertyChangedEventHandler propertyChangedEvent = this.PropertyChanged;
			if (propertyChangedEvent != null)
			{
				propertyChangedEvent(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public void OnImportsSatisfied()
		{
			ImportsConfigSection configSection = this._manager.GetConfigSection<ImportsConfigSection>("ImportsConfig");
			this.ImportsConfig = new ImportsConfigSectionWrapper(configSection);
			// The list is a snapshot, so later changes to the catalog are not seen by the view.
			CollectionView collectionView = new ListCollectionView(new List<SettingGroup>(this._genreTable));
			// Grouping by the items' Section property is added only if the view supports it.
			if (collectionView.CanGroup && collectionView.GroupDescriptions != null)
			{
				collectionView.GroupDescriptions.Add(new PropertyGroupDescription("Section"));
			}
			// Genres has no public setter, so the value is set through the private key.
			base.SetValue(ImportExportOptionsPage.GenresPropertyKey, collectionView);
		}

		public void AcceptChanges()
		{
			ConfigSectionWrapper[] array = new ConfigSectionWrapper[]
			{
				this.ImportsConfig
			};
			ConfigSectionWrapper[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				ConfigSectionWrapper configSectionWrapper = array2[i];
				if (configSectionWrapper != null)
				{
					configSectionWrapper.AcceptChanges();
				}
			}
		}

		public void RejectChanges()
		{
		}

		/// <summary>
		/// For example, a button with parameter TempPath opens the dialog labelled for the temp
		/// path, preloaded from TempPathValue. A non-string or unknown parameter does nothing.
		/// </summary>
		private void OnEditFolderExecuted(object value, ExecutedRoutedEventArgs instance)
		{
			ImportExportOptionsPage.FolderOption folderOption;
			string text = instance.Parameter as string;
			if (text != null && this._pathAliasMap.TryGetValue(text, out folderOption))
			{
				FoldersEditorDialog foldersEditorDialog = new FoldersEditorDialog();
				foldersEditorDialog.Owner = this;
				foldersEditorDialog.Label = folderOption.Label;
				foldersEditorDialog.SelectedPath = folderOption.GetValue(this.ImportsConfig);
				CompositionBatch batch = new CompositionBatch();
				// Adding the dialog as a part and composing the batch fills its imports from the
				// same container.
				AttributedModelServices.AddPart(batch, foldersEditorDialog);
				this._container.Compose(batch);
				foldersEditorDialog.Show();
				TaskDialogButtonData buttonData = foldersEditorDialog.Result.ButtonData;
				// A null button result or any value other than 1 leaves the setting unchanged.
				// Otherwise the new path is written through the matching setter.
				if (buttonData != null && buttonData.Value == 1)
				{
					folderOption.SetValue(this.ImportsConfig, foldersEditorDialog.SelectedPath);
				}
			}
		}

		/// <summary>
		/// One entry of the folder map: the text shown in the dialog, plus delegates bound to one
		/// property of the wrapper.
		/// </summary>
		private sealed class FolderOption
		{
			public string Label
			{
				get;
				set;
			}

			public Func<ImportsConfigSectionWrapper, string> GetValue
			{
				get;
				set;
			}

			public Action<ImportsConfigSectionWrapper, string> SetValue
			{
				get;
				set;
			}
		}
	}
}
