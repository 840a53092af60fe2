/*
 * Gives an editor a working copy of the user menu. The constructor wraps each stored entry in a
 * UserMenuEntryElementWrapper inside an observable list, and IsModified reports whether that list
 * or any entry has changed. AcceptChanges rebuilds the stored collection from the list, and
 * RejectChanges rebuilds the list from the stored collection, discarding edits to the list.
 */
using System.Collections.ObjectModel;
using Fb2Library.Events;

namespace Fb2Library.Config
{
	/// <summary>
	/// A wrapped configuration section for user menu section.
	/// </summary>
	public sealed class UserMenuConfigSectionWrapper : ConfigSectionWrapper
	{
		#region Constructor
		/// <summary>
		/// Creates new instance of user menu config section wrapper.
		/// </summary>
		/// <param name="configSection">Configuration section to wrap.</param>
		public UserMenuConfigSectionWrapper(UserMenuConfigSection configSection)
			: base(configSection)
		{
			_configSection = configSection;
			_menuEntries = new ObservableCollection<UserMenuEntryElementWrapper>();

			foreach (var e in configSection.Items)
			{
				_menuEntries.Add(new UserMenuEntryElementWrapper((ExportActionElement)e));
			}

			// The handler is attached only after the initial fill, and the flag is then cleared,
			// so loading the entries does not count as a modification; any later add, remove, move
			// or replace on the list sets it.
			_menuEntries.CollectionChanged += (o, e) => _isChanged = true;
			_isChanged = false;
		}
		#endregion

		#region Event handlers
		private void EntryOnConfigurationChanged(object sender, ConfigurationChangedEventArgs configurationChangedEventArgs)
		{
			_isChanged = true;
		}
		#endregion

		#region Private fields
		private readonly UserMenuConfigSection _configSection;
		private readonly ObservableCollection<UserMenuEntryElementWrapper> _menuEntries;
		private bool _isChanged;
		#endregion

		#region IsModified
		/// <summary>
		/// Whether section is modified.
		/// </summary>
		public bool IsModified
		{
			get { return _isChanged; }
		}
		#endregion

		#region MenuEntries
		/// <summary>
		/// User menu entries.
		/// </summary>
		public ObservableCollection<UserMenuEntryElementWrapper> MenuEntries
		{
			get { return _menuEntries; }
		}
		#endregion

		#region Methods
		public override void AcceptChanges()
		{
			base.AcceptChanges();
			// The stored collection is cleared and refilled in list order. Each entry is
			// subscribed only while it writes its values back, so only a field it actually changes
			// marks the section as modified.
			_configSection.Items.Clear();

			foreach (var entry in _menuEntries)
			{
				entry.ConfigurationChanged += EntryOnConfigurationChanged;
				try
				{
					entry.AcceptChanges();
					_configSection.Items.Add((ExportActionElement)(object)entry.ConfigSection);
				}
				finally
				{
					entry.ConfigurationChanged -= EntryOnConfigurationChanged;
				}
			}
		}

		public override void RejectChanges()
		{
			base.RejectChanges();
			_menuEntries.Clear();

			foreach (ExportActionElement entry in _configSection.Items)
			{
				_menuEntries.Add(new UserMenuEntryElementWrapper(entry));
			}

			_isChanged = false;
		}
		#endregion
	}
}
