/*
 * Edits the list of user menu entries held in a UserMenuConfigSectionWrapper. Record activation in
 * the grid sets SelectedEntry, and the CanExecute handlers use it to decide whether the edit and
 * remove commands are enabled. Adding and editing both open a UserMenuEntryEditor that is composed
 * from the imported container and given Ok and Cancel buttons; only an Ok result changes the list
 * or an entry. Editing works on a copy so that Cancel leaves the selected entry as it was. Removal
 * asks for a Yes/No confirmation first.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using System.Windows.Input;
using Fb2Library.Config;
using Fb2Library.Dialogs;
using Fb2Library.Properties;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;

namespace Fb2Library.Options
{
	/// <summary>
	/// Interaction logic for ExternalToolsOptionsPage.xaml
	/// </summary>
	[ExportOptionPage("/Options/ExternalToolsOptionsPage.xaml", "ExternalToolsOptionsPage_CategoryName",
		ResourceType = typeof(Properties.Strings), Position = 5)]
	public partial class ExternalToolsOptionsPage : IOptionsPage
	{
		/// <summary>
		/// Filled by the MEF import setter; each editor dialog is composed through it before being
		/// shown.
		/// </summary>
		private CompositionContainer _container;

		public static readonly DependencyProperty ExternalToolsProperty = DependencyProperty.Register("ExternalTools", typeof(UserMenuConfigSectionWrapper), typeof(ExternalToolsOptionsPage), new UIPropertyMetadata(null));
		/// <summary>
		/// Follows the grid's active record; null means nothing editable is selected.
		/// </summary>
		public static readonly DependencyProperty SelectedEntryProperty = DependencyProperty.Register("SelectedEntry", typeof(UserMenuEntryElementWrapper), typeof(ExternalToolsOptionsPage), new UIPropertyMetadata(null));
		public static readonly RoutedUICommand AddUserMenuEntryCommand = new RoutedUICommand("AddUserMenuEntry", "AddUserMenuEntry", typeof(ExternalToolsOptionsPage));
		public static readonly RoutedUICommand EditUserMenuEntryCommand = new RoutedUICommand("EditUserMenuEntry", "EditUserMenuEntry", typeof(ExternalToolsOptionsPage));
		public static readonly RoutedUICommand RemoveUserMenuEntryCommand = new RoutedUICommand("RemoveUserMenuEntry", "RemoveUserMenuEntry", typeof(ExternalToolsOptionsPage));

		public ExternalToolsOptionsPage()
		{
			InitializeComponent();
		}

		[Import(typeof(CompositionContainer))]
		protected CompositionContainer Container
		{
			set { _container = value; }
		}

		public UserMenuConfigSectionWrapper ExternalTools
		{
			get { return (UserMenuConfigSectionWrapper)GetValue(ExternalToolsProperty); }
			set { SetValue(ExternalToolsProperty, value); }
		}

		public UserMenuEntryElementWrapper SelectedEntry
		{
			get { return (UserMenuEntryElementWrapper)GetValue(SelectedEntryProperty); }
			set { SetValue(SelectedEntryProperty, value); }
		}

		public void AcceptChanges()
		{
		}

		public void RejectChanges()
		{
		}

		private void OnRecordActivated(object sender, RecordActivatedEventArgs e)
		{
			// Only a data record whose item is a menu entry wrapper becomes the selection. Any
			// other activated record, or a data record bound to something else, clears it, which
			// disables the edit and remove commands.
			DataRecord dataRecord = e.Record as DataRecord;
			if (dataRecord != null)
			{
				UserMenuEntryElementWrapper userMenuEntry = dataRecord.DataItem as UserMenuEntryElementWrapper;
				if (userMenuEntry != null)
				{
					SelectedEntry = userMenuEntry;
					return;
				}
			}
			SelectedEntry = null;
		}

		private void OnRecordMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Routed with the page as target so a double-click acts like the Edit command;
			// EditUserMenuEntry's own null check covers a double-click with nothing selected.
			EditUserMenuEntryCommand.Execute(null, this);
		}

		private void AddUserMenuEntry(object sender, ExecutedRoutedEventArgs e)
		{
			UserMenuEntryEditor dialog = new UserMenuEntryEditor();
			dialog.Owner = Window.GetWindow(this);
			// Every new entry gets a fresh GUID string as its id, starts with DeleteOnExit set,
			// and has %AbsFileName% as its preset parameters.
			Guid id = Guid.NewGuid();
			dialog.UserMenuEntry = new UserMenuEntryElementWrapper(new ExportActionElement
				{
					Id = id.ToString(), 
					DeleteOnExit = true, 
					Parameters = "%AbsFileName%"
				});
			dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Ok));
			dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));

			// The editor's imports are satisfied from the container before Show.
			var batch = new CompositionBatch();
			batch.AddPart(dialog);
			_container.Compose(batch);

			dialog.Show();
			TaskDialogResult result = dialog.Result;
			// Cancel or any other result discards the new entry. On Ok, its edits are accepted
			// into the wrapped element and only then is it appended to MenuEntries.
			if (result.StandardButton == TaskDialogButtons.Ok)
			{
				UserMenuEntryElementWrapper configEntry = dialog.UserMenuEntry;
				configEntry.AcceptChanges();
				ExternalTools.MenuEntries.Add(configEntry);
			}
		}

		private void OnCanEditUserMenuEntry(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = SelectedEntry != null;
		}

		private void EditUserMenuEntry(object sender, ExecutedRoutedEventArgs e)
		{
			if (SelectedEntry != null)
			{
				UserMenuEntryElementWrapper configEntry = SelectedEntry;
				// The selected entry's values are copied into a separate element, and the dialog
				// edits a wrapper around that copy, so the original entry stays untouched unless
				// Ok is chosen.
				ExportActionElement element = new ExportActionElement
					{
						Icon = configEntry.IconValue, 
						Description = configEntry.DescriptionValue,
						Application = configEntry.ApplicationValue,
						Format = configEntry.FormatValue,
						Parameters = configEntry.ParametersValue,
						WorkingDirectory = configEntry.WorkingDirectoryValue,
						DeleteOnExit = configEntry.DeleteOnExitValue,
						IgnoreChanges = configEntry.IgnoreChangesValue,
						DontShowInContextMenu = configEntry.DontShowInContextMenu,
						HideProcessWindow = configEntry.HideProcessWindow,
						NamingPattern = configEntry.NamingPattern
					};

				UserMenuEntryEditor dialog = new UserMenuEntryEditor();
				dialog.Owner = Window.GetWindow(this);
				dialog.UserMenuEntry = new UserMenuEntryElementWrapper(element);
				dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Ok));
				dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));

				var batch = new CompositionBatch();
				batch.AddPart(dialog);
				_container.Compose(batch);

				dialog.Show();
				TaskDialogResult result = dialog.Result;
				if (result.StandardButton == TaskDialogButtons.Ok)
				{
					// Accepting commits the dialog's edits into element, and only then are the
					// values copied back field by field into the selected wrapper. Any field added
					// to the copy above also needs a matching line here, or its edits are lost.
					dialog.UserMenuEntry.AcceptChanges();
					configEntry.IconValue = element.Icon;
					configEntry.DescriptionValue = element.Description;
					configEntry.ApplicationValue = element.Application;
					configEntry.FormatValue = element.Format;
					configEntry.ParametersValue = element.Parameters;
					configEntry.WorkingDirectoryValue = element.WorkingDirectory;
					configEntry.DeleteOnExitValue = element.DeleteOnExit;
					configEntry.IgnoreChangesValue = element.IgnoreChanges;
					configEntry.DontShowInContextMenu = element.DontShowInContextMenu;
					configEntry.HideProcessWindow = element.HideProcessWindow;
					configEntry.NamingPattern = element.NamingPattern;
				}
			}
		}

		private void OnCanRemoveUserMenuEntry(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = SelectedEntry != null;
		}

		private void RemoveUserMenuEntry(object sender, ExecutedRoutedEventArgs e)
		{
			UserMenuEntryElementWrapper configEntry = SelectedEntry;
			if (configEntry != null)
			{
				// Passes the entry's description to the confirmation along with the header and
				// content strings; only a Yes answer removes the entry from MenuEntries.
				TaskDialogResult result = TaskDialog.Show(this, Strings.ExternalToolsOptionsPage_RemoveMenuEntryDialogHeader, Strings.ExternalToolsOptionsPage_RemoveMenuEntryDialogContent,
					configEntry.DescriptionValue, TaskDialogButtons.Yes | TaskDialogButtons.No, TaskDialogIcon.SecurityWarning);
				if (result.StandardButton == TaskDialogButtons.Yes)
				{
					ExternalTools.MenuEntries.Remove(configEntry);
				}
			}
		}
	}
}
