/*
 * Collects server connection settings for the caller. The constructor sets default credentials and
 * binds the server combo box to an empty observable list. Once MEF has set the imported
 * properties, OnImportsSatisfied fills that list from the recent-server config section, registers
 * the modules' data templates and adds one tab per connect command. Settings can be written to and
 * read from XML files, and the last file used is remembered for Save. On Ok, OnButtonClick either
 * validates the bound fields or takes a module tab's settings, and OnClosed then records the
 * server name in config.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Configuration;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Serialization;
using Fb2Library.Config;
using Fb2Library.Data;
using Fb2Library.Properties;

namespace Fb2Library.Dialogs
{
	/// <summary>
	/// Represents connect to server dialog.
	/// </summary>
	public partial class ConnectToServerDialog : IPartImportsSatisfiedNotification
	{
		/// <summary>
		/// Identifies the <see cref="ConnectionSettings"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ConnectionSettingsProperty = DependencyProperty.Register(
			@"ConnectionSettings",
			typeof(ConnectionSettings),
			typeof(ConnectToServerDialog),
			new UIPropertyMetadata(null, OnDataContextChanged));

		/// <summary>
		/// Path of the last XML file that was successfully opened or written. While it is null or
		/// empty, Save goes through the SaveAs prompt.
		/// </summary>
		private string fileName;
		private IConfigManager configManager;
		/// <summary>
		/// Created once in the constructor and set as the combo box ItemsSource, so items added
		/// later show up without rebinding.
		/// </summary>
		private readonly System.Collections.ObjectModel.ObservableCollection<RecentServerElement> recentServerCollection;

		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectToServerDialog"/> class.
		/// </summary>
		public ConnectToServerDialog()
		{
			InitializeComponent();

			Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Ok, Strings.ConnectToServerDialog_ConnectButton, null, true));
			Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));

			// Setting the property runs OnDataContextChanged, so from this point the dialog's
			// DataContext is this settings object.
			ConnectionSettings = new ConnectionSettings { Username = @"SYSDBA", PlainTextPassword = @"masterkey" };

			recentServerCollection = new ObservableCollection<RecentServerElement>();
			serverComboBox.ItemsSource = recentServerCollection;
		}


		[Import(typeof(IConfigManager))]
		protected IConfigManager Manager
		{
			set { configManager = value; }
		}

		/// <summary>
		/// The modules' commands that connect to their kind of server: each is a tab holding the
		/// settings it offers, shown through the module's template.
		/// </summary>
		[ImportMany("Fb2Library.ConnectToDbMenu", typeof(ICommand))]
		protected IEnumerable<Lazy<ICommand, ICommandMetadataView>> ConnectCommands { get; set; }

		[ImportMany("ConnectToServerTabControl.DataTemplates")]
		protected IEnumerable<DataTemplate> DataTemplates { get; set; }

		
		/// <summary>
		/// Runs only after MEF has set Manager, ConnectCommands and DataTemplates, because
		/// configManager is null before then. Servers added to the config section after this loop
		/// are not added to the observable list.
		/// </summary>
		public void OnImportsSatisfied()
		{
			var configSection = configManager.GetConfigSection<RecentServerListConfigSection>(Strings.KEY_RECENT_SERVER_SECTION);
			foreach (RecentServerElement recentServer in configSection.Items)
			{
				recentServerCollection.Add(recentServer);
			}

			foreach (DataTemplate template in DataTemplates)
			{
				// Keying each template by its DataType lets WPF pick it implicitly for tab content
				// of that type. A later template with the same DataType replaces an earlier one.
				connectToServerTabControl.Resources[new DataTemplateKey(template.DataType)] = template;
			}

			foreach (Lazy<ICommand, ICommandMetadataView> command in ConnectCommands)
			{
				// Reading Value creates the lazy command, which is then cast to IBackstageTab. A
				// command that does not implement that interface throws here.
				connectToServerTabControl.Items.Add(new TabItem { Header = command.Metadata.LabelTitle.AsSafeValue(), Content = ((IBackstageTab)command.Value).Content });
			}
		}

		/// <summary>
		/// Returns or sets a <see cref="ConnectionSettings"/> instance representing connection settings.
		/// </summary>
		/// <value>A <see cref="ConnectionSettings"/> instance.</value>
		public ConnectionSettings ConnectionSettings
		{
			get { return (ConnectionSettings)GetValue(ConnectionSettingsProperty); }
			set { SetValue(ConnectionSettingsProperty, value); }
		}

		/// <summary>
		/// Returns an <see cref="IEnumerable{RecentServerElement}"/> representing recent server collection.
		/// </summary>
		/// <value>An <see cref="IEnumerable{RecentServerElement}"/> representing recent server collection.</value>
		public IEnumerable<RecentServerElement> RecentServers
		{
			get { return recentServerCollection; }
		}


		/// <summary>
		/// Handles the OnClosed event in order to save the server list.
		/// </summary>
		protected override void OnClosed()
		{
			// ButtonData can be null when the dialog closes without a button, and then nothing is
			// recorded. A ConfigurationException while saving is swallowed, so a failed write to
			// config never blocks closing.
			TaskDialogButtonData button = Result.ButtonData;

			if (button != null)
			{
				if (button.Value == (int)TaskDialogButtons.Ok && ConnectionSettings != null && !string.IsNullOrEmpty(ConnectionSettings.ServerName))
				{
					try
					{
						var configSection = configManager.GetConfigSection<RecentServerListConfigSection>(Strings.KEY_RECENT_SERVER_SECTION);
						configSection.Items.Add(new RecentServerElement { Server = ConnectionSettings.ServerName });
						configManager.SaveChanges();
					}
					catch (ConfigurationException)
					{
						// Ignore
					}
				}
			}
		}

		/// <summary>
		/// Every new ConnectionSettings value becomes the DataContext, so the bindings follow an
		/// opened file or the settings taken from a module tab.
		/// </summary>
		private static void OnDataContextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var control = sender as ConnectToServerDialog;

			if (control != null)
				control.DataContext = e.NewValue;
		}

		/// <summary>
		/// Repeats the write until it succeeds or the user gives up. After a failure, Retry runs
		/// the loop again with a fresh serializer, and any other choice throws
		/// UserCanceledException, which Save and SaveAs catch.
		/// </summary>
		private void SerializeSettings(string path)
		{
			if (path == null)
				throw new ArgumentNullException(@"path");

			while (true)
			{
				var serializer = new XmlSerializer(typeof(ConnectionSettings));

				try
				{
					using (TextWriter writer = new StreamWriter(path))
					{
						serializer.Serialize(writer, ConnectionSettings);
					}
				}
				catch (Exception e)
				{
					var errorDialog = new ErrorBox
					{
						Title = Strings.DialogBoxTitle,
						Header = Strings.ConnectToServerDialog_SaveSettingsErrorHeader,
						Content = Strings.ConnectToServerDialog_SaveSettingsErrorContent,
						Owner = this
					};

					errorDialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Retry));
					errorDialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));
					errorDialog.ExpansionContent = e.Message;
					errorDialog.Show();

					if (errorDialog.Result.StandardButton == TaskDialogButtons.Retry)
						continue;

					throw new UserCanceledException();
				}
				// Reached only after a successful write, which ends the retry loop.
				break;
			}
		}

		private void SaveAs(object sender, RoutedEventArgs e)
		{
			var dialog = new VistaSaveFileDialog
			{
				Title = Strings.ConnectToServerDialog_SaveAsDialogTitle,
				Filter = Strings.ConnectToServerDialog_XMLFileFilter,
				OverwritePrompt = true,
				CheckPathExists = true,
				DefaultExt = @".xml"
			};

			// ShowDialog returns a nullable bool, so comparing with true excludes both Cancel and
			// null.
			if (dialog.ShowDialog(Window.GetWindow(this)) == true)
			{
				try
				{
					SerializeSettings(dialog.FileName);
					// Assigned only after serialization succeeds, so a cancelled save keeps the
					// previous file name.
					fileName = dialog.FileName;
				}
				catch (UserCanceledException)
				{
					// Ignore
				}
			}
		}

		private void Open(object sender, RoutedEventArgs e)
		{
			var dialog = new VistaOpenFileDialog
			{
				Title = Strings.ConnectToServerDialog_OpenDialogTitle,
				Filter = Strings.ConnectToServerDialog_XMLFileFilter,
				CheckFileExists = true,
				CheckPathExists = true
			};

			if (dialog.ShowDialog(Window.GetWindow(this)) == true)
			{
				var serializer = new XmlSerializer(typeof(ConnectionSettings));

				try
				{
					using (TextReader reader = new StreamReader(dialog.FileName))
					{
						// If reading or deserializing throws, neither ConnectionSettings nor
						// fileName changes.
						ConnectionSettings = (ConnectionSettings)serializer.Deserialize(reader);
						fileName = dialog.FileName;
					}
				}
				catch (Exception ex)
				{
					// The error box gets this dialog as its owner only while the dialog is
					// visible.
					var errorDialog = new ErrorBox
					{
						Title = Strings.DialogBoxTitle,
						Header = Strings.ConnectToServerDialog_OpenErrorHeader,
						Content = Strings.ConnectToServerDialog_OpenErrorContent,
						Owner = IsVisible ? this : null
					};

					errorDialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Ok));
					errorDialog.ExpansionContent = ex.Message;
					errorDialog.Show();
				}
			}
		}

		private void Save(object sender, RoutedEventArgs e)
		{
			if (string.IsNullOrEmpty(fileName))
				SaveAs(sender, e);
			else
			{
				try
				{
					SerializeSettings(fileName);
				}
				catch (UserCanceledException)
				{
					// Ignore
				}
			}
		}


		/// <summary>
		/// Performs additional validations for the <see cref="ConnectToServerDialog"/> dialog.
		/// </summary>
		/// <param name="selectedItem">The selected item.</param>
		/// <param name="args">Describes additional validations to perform.</param>
		protected override void OnButtonClick(object selectedItem, CancelEventArgs args)
		{
			var selectedButton = selectedItem as TaskDialogButtonData;

			if (selectedButton != null)
			{
				// moduleSettings is non-null only when the selected tab's content is itself a
				// ConnectionSettings, which means a module tab.
				ConnectionSettings moduleSettings = ((TabItem)connectToServerTabControl.SelectedItem).Content as ConnectionSettings;

				// Validation runs only for Connect on the Firebird tab, whose fields the checks are
				// on, so Cancel always closes even with invalid input.
				if (selectedButton.Button == TaskDialogButtons.Ok && BindingGroup != null && moduleSettings == null)
				{
					// First checks the group's rules without pushing values. The loop then pushes
					// each binding that has rules or data-error validation, so its errors are set,
					// and any binding left with an error fails the whole check and cancels the
					// close.
					bool validates = BindingGroup.ValidateWithoutUpdate();

					foreach (BindingExpression expression in BindingGroup.BindingExpressions)
					{
						Binding binding = expression.ParentBinding;

						if (binding.ValidationRules.Count > 0 || binding.ValidatesOnDataErrors)
						{
							expression.UpdateSource();
						}

						if (expression.HasError)
						{
							validates = false;
						}
					}

					args.Cancel = !validates;
				}

				// A module's tab connects with the settings it holds, once the dialog closes.
				if (selectedButton.Button == TaskDialogButtons.Ok && !args.Cancel && moduleSettings != null)
				{
					// Assigning the property also resets the DataContext through
					// OnDataContextChanged, so OnClosed reads the module's ServerName.
					ConnectionSettings = moduleSettings;
				}
			}
		}
	}
}
