/*
 * Holds an editable copy of one user menu entry's settings. The constructor copies every field
 * from the wrapped element, and the value properties change only that copy, raising a
 * property-changed notification when a value differs; nothing reaches the element until
 * AcceptChanges. AcceptChanges writes each differing field back and raises one
 * configuration-changed notification per field, which is how the section wrapper learns of real
 * edits. RejectChanges reloads the copy from the element through the same setters. Id is the
 * exception: it reads and writes the element directly, so it bypasses accept and reject.
 */
using System.Configuration;

namespace Fb2Library.Config
{
	/// <summary>
	/// A wrapped configuration section for user menu entry element.
	/// </summary>
	public sealed class UserMenuEntryElementWrapper : ConfigSectionWrapper
	{
		#region Constructor
		/// <summary>
		/// Creates new instance of user menu entry element wrapper.
		/// </summary>
		/// <param name="configSection">Configuration section to wrap.</param>
		public UserMenuEntryElementWrapper(ExportActionElement configSection)
			: base(configSection)
		{
			// The element is kept as the commit target and as the source for RejectChanges. The
			// fields below are snapshots taken now, so changes made to the element elsewhere are
			// not seen until RejectChanges.
			_configSection = configSection;
			_icon = configSection.Icon;
			_format = configSection.Format;
			_description = configSection.Description;
			_application = configSection.Application;
			_parameters = configSection.Parameters;
			_workingDirectory = configSection.WorkingDirectory;
			_deleteOnExit = configSection.DeleteOnExit;
			_ignoreChanges = configSection.IgnoreChanges;
			_dontShowInContextMenu = configSection.DontShowInContextMenu;
			_hideProcessWindow = configSection.HideProcessWindow;
			_namingPattern = configSection.NamingPattern;
		}
		#endregion

		#region Private feilds
		/// <summary>
		/// _configSection is never replaced; each other field mirrors the element property of the
		/// same meaning and is the value the editor changes.
		/// </summary>
		private readonly ExportActionElement _configSection;
		private string _icon;
		private string _format;
		private string _description;
		private string _application;
		private string _parameters;
		private string _workingDirectory;
		private bool _deleteOnExit;
		private bool _ignoreChanges;
		private bool _dontShowInContextMenu;
		private bool _hideProcessWindow;
		private string _namingPattern;
		#endregion

		#region Methods
		/// <summary>
		/// Accepts all changes.
		/// </summary>
		public override void AcceptChanges()
		{
			// The base class runs first, then each field is compared with the element. Only
			// differing fields are written and reported, so accepting with no edits raises no
			// configuration-changed notification. Strings compare by value with !=, and null
			// counts as different from an empty string.
			base.AcceptChanges();

			if (_configSection.Icon != _icon)
			{
				_configSection.Icon = _icon;
				NotifyConfigurationChanged(StringTable.ejy(2004210698));
			}

			if (_configSection.Format != _format)
			{
				_configSection.Format = _format;
				NotifyConfigurationChanged(StringTable.ejy(2004210734));
			}

			if (_configSection.Description != _description)
			{
				_configSection.Description = _description;
				NotifyConfigurationChanged(StringTable.ejy(2004210705));
			}

			if (_configSection.Application != _application)
			{
				_configSection.Application = _application;
				NotifyConfigurationChanged(StringTable.ejy(2004210799));
			}

			if (_configSection.Parameters != _parameters)
			{
				_configSection.Parameters = _parameters;
				NotifyConfigurationChanged(StringTable.ejy(2004210813));
			}

			if (_configSection.WorkingDirectory != _workingDirectory)
			{
				_configSection.WorkingDirectory = _workingDirectory;
				NotifyConfigurationChanged(StringTable.ejy(2004210762));
			}

			if (_configSection.DeleteOnExit != _deleteOnExit)
			{
				_configSection.DeleteOnExit = _deleteOnExit;
				NotifyConfigurationChanged(StringTable.ejy(2004210853));
			}

			if (_configSection.IgnoreChanges != _ignoreChanges)
			{
				_configSection.IgnoreChanges = _ignoreChanges;
				NotifyConfigurationChanged(StringTable.ejy(2004210864));
			}

			if (_configSection.DontShowInContextMenu != _dontShowInContextMenu)
			{
				_configSection.DontShowInContextMenu = _dontShowInContextMenu;
				NotifyConfigurationChanged(StringTable.ejy(2004210916));
			}

			if (_configSection.HideProcessWindow != _hideProcessWindow)
			{
				_configSection.HideProcessWindow = _hideProcessWindow;
				NotifyConfigurationChanged(StringTable.ejy(2004210828));
			}

			if (_configSection.NamingPattern != _namingPattern)
			{
				_configSection.NamingPattern = _namingPattern;
				NotifyConfigurationChanged(StringTable.ejy(2004209574));
			}
		}

		/// <summary>
		/// Rejects all changes.
		/// </summary>
		public override void RejectChanges()
		{
			// Assigning through the properties rather than the fields means each value that
			// differs from the current copy raises a property-changed notification, so bound views
			// refresh; values that already match raise nothing.
			base.RejectChanges();

			IconValue = _configSection.Icon;
			FormatValue = _configSection.Format;
			DescriptionValue = _configSection.Description;
			ApplicationValue = _configSection.Application;
			ParametersValue = _configSection.Parameters;
			WorkingDirectoryValue = _configSection.WorkingDirectory;
			DeleteOnExitValue = _configSection.DeleteOnExit;
			IgnoreChangesValue = _configSection.IgnoreChanges;
			DontShowInContextMenu = _configSection.DontShowInContextMenu;
			HideProcessWindow = _configSection.HideProcessWindow;
			NamingPattern = _configSection.NamingPattern;
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Menu entry ID.
		/// </summary>
		public string Id
		{
			// This writes straight to the element, unlike the other properties, so a new Id takes
			// effect at once and RejectChanges does not undo it.
			get { return _configSection.Id; }
			set { _configSection.Id = value; }
		}
		#endregion

		#region Wrapping properties plus options
		/// <summary>
		/// Icon value.
		/// </summary>
		public string IconValue
		{
			get { return _icon; }
			set
			{
				// All value properties follow this pattern: they compare first, so assigning the
				// current value raises no notification. For example, setting IconValue to the
				// string it already holds leaves listeners silent.
				if (_icon != value)
				{
					_icon = value;
					NotifyPropertyChanged(StringTable.ejy(2004210437));
				}
			}
		}

		/// <summary>
		/// Other entry value format.
		/// </summary>
		public string FormatValue
		{
			get { return _format; }
			set
			{
				if (_format != value)
				{
					_format = value;
					NotifyPropertyChanged(StringTable.ejy(2004210453));
				}
			}
		}

		/// <summary>
		/// Description.
		/// </summary>
		public string DescriptionValue
		{
			get { return _description; }
			set
			{
				if (_description != value)
				{
					_description = value;
					NotifyPropertyChanged(StringTable.ejy(2004210531));
				}
			}
		}

		/// <summary>
		/// File name of the application.
		/// </summary>
		public string ApplicationValue
		{
			get { return _application; }
			set
			{
				if (_application != value)
				{
					_application = value;
					NotifyPropertyChanged(StringTable.ejy(2004210554));
				}
			}
		}

		/// <summary>
		/// Command line parameters.
		/// </summary>
		public string ParametersValue
		{
			get { return _parameters; }
			set
			{
				if (_parameters != value)
				{
					_parameters = value;
					NotifyPropertyChanged(StringTable.ejy(2004210517));
				}
			}
		}

		/// <summary>
		/// Working directory.
		/// </summary>
		public string WorkingDirectoryValue
		{
			get { return _workingDirectory; }
			set
			{
				if (_workingDirectory != value)
				{
					_workingDirectory = value;
					NotifyPropertyChanged(StringTable.ejy(2004210607));
				}
			}
		}

		/// <summary>
		/// Delete temporary archive after program exits.
		/// </summary>
		public bool DeleteOnExitValue
		{
			get { return _deleteOnExit; }
			set
			{
				if (_deleteOnExit != value)
				{
					_deleteOnExit = value;
					NotifyPropertyChanged(StringTable.ejy(2004210563));
				}
			}
		}

		/// <summary>
		/// Do not export selected book(s) when program exits.
		/// </summary>
		public bool IgnoreChangesValue
		{
			get { return _ignoreChanges; }
			set
			{
				if (_ignoreChanges != value)
				{
					_ignoreChanges = value;
					NotifyPropertyChanged(StringTable.ejy(2004210587));
				}
			}
		}

		/// <summary>
		/// Do not show this item in the context menu.
		/// </summary>
		public bool DontShowInContextMenu
		{
			get { return _dontShowInContextMenu; }
			set
			{
				// This setter, HideProcessWindow and NamingPattern pass NotifyPropertyChanged the
				// same string table keys that AcceptChanges passes to NotifyConfigurationChanged
				// for those fields; the other properties use separate keys.
				if (_dontShowInContextMenu != value)
				{
					_dontShowInContextMenu = value;
					NotifyPropertyChanged(StringTable.ejy(2004210916));
				}
			}
		}

		/// <summary>
		/// Hide application process window.
		/// </summary>
		public bool HideProcessWindow
		{
			get { return _hideProcessWindow; }
			set
			{
				if (_hideProcessWindow != value)
				{
					_hideProcessWindow = value;
					NotifyPropertyChanged(StringTable.ejy(2004210828));
				}
			}
		}

		/// <summary>
		/// Client file(s) naming pattern.
		/// </summary>
		public string NamingPattern
		{
			get { return _namingPattern; }
			set
			{
				if (_namingPattern != value)
				{
					_namingPattern = value;
					NotifyPropertyChanged(StringTable.ejy(2004209574));
				}
			}
		}

		#endregion
	}
}
