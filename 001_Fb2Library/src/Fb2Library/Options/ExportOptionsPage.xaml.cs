/*
 * Lets the user choose the export service and edit the export file naming pattern through a config
 * section wrapper. MEF fills the imported properties and then calls OnImportsSatisfied, which
 * fills the service combo box from the export factory metadata, wraps the exports config section
 * and subscribes to its change notifications. Edits stay in the wrapper until AcceptChanges
 * commits them. A change to ExportServiceId is republished at once on the event aggregator as an
 * "ExportService" configuration change. The naming pattern editor is a dialog composed from the
 * imported container before it is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using System.Windows.Input;
using Fb2Library.Config;
using Fb2Library.Dialogs;
using Fb2Library.Events;
using Fb2Library.EventBroker;
using Fb2Library.Services;

namespace Fb2Library.Options
{
	/// <summary>
	/// Interaction logic for ExportOptionsPage.xaml
	/// </summary>
	[ExportOptionPage("/Options/ExportOptionsPage.xaml", "ExportOptionsPage_CategoryName", Position = 2,
		OptionsGroup = typeof(ImportExportOptionsGroup), ResourceType = typeof(Properties.Strings))]
	public partial class ExportOptionsPage : IOptionsPage, IPartImportsSatisfiedNotification
	{
		/// <summary>
		/// Set only by the MEF import setters below, so these fields are usable only once
		/// composition has run, which is also when OnImportsSatisfied is called.
		/// </summary>
		private IConfigManager _manager;
		private IEventAggregator _eventAggregator;
		private CompositionContainer _container;

		public static readonly DependencyProperty ExportsConfigProperty = DependencyProperty.Register("ExportsConfig", typeof(ConfigSectionWrapper), typeof(ExportOptionsPage), new UIPropertyMetadata(null));
		public static readonly RoutedUICommand EditNamingPatternCommand = new RoutedUICommand("EditNamingPattern", "EditNamingPattern", typeof(ExportOptionsPage));

		public ExportOptionsPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Only the metadata of each factory is read on this page; no service instance is created
		/// from these factories here.
		/// </summary>
		[ImportMany]
		public IEnumerable<ExportFactory<IExportService, IExportServiceMetadata>> ExportServices
		{
			get;
			set;
		}

		[Import(typeof(IConfigManager))]
		protected IConfigManager Manager
		{
			set { _manager = value; }
		}

		[Import(typeof(IEventAggregator))]
		protected IEventAggregator EventAggregator
		{
			set { _eventAggregator = value; }
		}

		[Import(typeof(CompositionContainer))]
		protected CompositionContainer Container
		{
			set { _container = value; }
		}

		/// <summary>
		/// Stored in the dependency property so XAML bindings pick up the wrapper assigned in
		/// OnImportsSatisfied; it stays null until then.
		/// </summary>
		public ConfigSectionWrapper ExportsConfig
		{
			get { return (ConfigSectionWrapper)GetValue(ExportsConfigProperty); }
			set { SetValue(ExportsConfigProperty, value); }
		}

		public void OnImportsSatisfied()
		{
			// Each combo entry uses the service id as its value and the description as its name;
			// with no exported services the list is simply empty.
			List<ValueNamePair> items = new List<ValueNamePair>();
			foreach (ExportFactory<IExportService, IExportServiceMetadata> item in ExportServices)
			{
				items.Add(new ValueNamePair(item.Metadata.ServiceId, item.Metadata.Description));
			}
			entryComboBox.ItemsSource = items;

			ExportsConfigSection config = _manager.GetConfigSection<ExportsConfigSection>(ExportsConfigSection.SectionName);
			ExportsConfig = new ConfigSectionWrapper(config);
			// The handler filters these notifications and forwards only changes to
			// ExportServiceId.
			ExportsConfig.ConfigurationChanged += ExportsConfig_ConfigurationChanged;
		}

		public void AcceptChanges()
		{
			// Looping over a one-element array lets the null check skip the wrapper when it does
			// not exist yet, before OnImportsSatisfied has run.
			foreach (ConfigSectionWrapper config in new[] { ExportsConfig })
			{
				if (config != null)
				{
					config.AcceptChanges();
				}
			}
		}

		public void RejectChanges()
		{
		}

		private void EditNamingPattern(object sender, ExecutedRoutedEventArgs e)
		{
			// The pattern is read and written through the wrapper's property descriptors by name.
			// If the section exposes no NamingPattern property, InvalidOperationException is
			// thrown before any dialog appears.
			PropertyDescriptorCollection properties = ExportsConfig.GetProperties();
			PropertyDescriptor property = properties["NamingPattern"];
			if (property == null)
			{
				throw new InvalidOperationException();
			}
			PatternEditorDialog dialog = new PatternEditorDialog();
			dialog.Owner = this;
			dialog.Pattern = (string)property.GetValue(ExportsConfig);
			dialog.Label = Properties.Strings.ExportOptionsPage_PatternLabelText;

			// Composing the dialog into the container satisfies its imports before it is shown.
			var batch = new CompositionBatch();
			batch.AddPart(dialog);
			_container.Compose(batch);

			dialog.Show();
			// A null ButtonData or any button other than Ok leaves the stored pattern unchanged.
			// Ok writes the edited text into the wrapper, where it waits for AcceptChanges like
			// the other edits.
			TaskDialogButtonData resultButton = dialog.Result.ButtonData;
			if (resultButton != null && resultButton.Value == (int)TaskDialogButtons.Ok)
			{
				property.SetValue(ExportsConfig, dialog.Pattern);
			}
		}

		private void ExportsConfig_ConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
		{
			// The property name is checked by string, so renaming ExportServiceId in the section
			// would silently stop these notifications.
			if (e.PropertyName == "ExportServiceId")
			{
				_eventAggregator.GetEvent<ConfigurationChangedEvent>().Publish(new ConfigurationChangedEventArgs("ExportService"));
			}
		}
	}
}
