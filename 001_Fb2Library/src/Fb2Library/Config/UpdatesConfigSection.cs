using System;
using System.Configuration;

namespace Fb2Library.Config
{
	/// <summary>
	/// Per-user configuration section for updates.
	/// </summary>
	public sealed class UpdatesConfigSection : ConfigurationSection
	{
		#region Private static properties
		private static readonly ConfigurationProperty CheckForUpdatesProp;
		private static readonly ConfigurationProperty CheckModeProp;
		private static readonly ConfigurationProperty CheckFrequencyProp;
		private static readonly ConfigurationProperty LastCheckedProp;
		private static readonly ConfigurationProperty SkippedVersionProp;
		private static readonly ConfigurationProperty UpdateChannelProp;
		private static readonly ConfigurationPropertyCollection PropertyCollection;
		#endregion

		#region Constructor
		/// <summary>
		/// Static constructor.
		/// </summary>
		static UpdatesConfigSection()
		{
			// The property names come from the string table while the attributes on the public
			// properties carry literal names; the collection built here is what Properties
			// returns, so these names are the ones that count.
			CheckForUpdatesProp = new ConfigurationProperty(StringTable.ejy(2004211055), typeof(bool), true);
			CheckModeProp = new ConfigurationProperty(StringTable.ejy(2004211065), typeof(UpdatesCheckMode), UpdatesCheckMode.CheckEveryStart);
			// Default here is 168 hours, one week, while the attribute on CheckFrequency says 1;
			// the value from this property object wins.
			CheckFrequencyProp = new ConfigurationProperty(StringTable.ejy(2004211017), typeof(int), 168);
			// Null default means no check has been recorded yet, so code reading LastChecked must
			// handle a missing value.
			LastCheckedProp = new ConfigurationProperty(StringTable.ejy(2004211106), typeof(DateTime?), null);
			// Null means no version has been skipped.
			SkippedVersionProp = new ConfigurationProperty(StringTable.ejy(2004211120), typeof(Version), null);
			UpdateChannelProp = new ConfigurationProperty(StringTable.ejy(2004211085), typeof(string), string.Empty);
			// Every property must be listed here, since Properties returns only this collection
			// and anything left out can't be read or stored.
			PropertyCollection = new ConfigurationPropertyCollection
				{
					CheckForUpdatesProp,
					CheckModeProp,
					CheckFrequencyProp,
					LastCheckedProp,
					SkippedVersionProp,
					UpdateChannelProp
				};
		}
		#endregion

		#region Overridden properties and methods
		/// <summary>
		/// Gets properties of configuration section.
		/// </summary>
		protected override ConfigurationPropertyCollection Properties
		{
			get
			{
				return PropertyCollection;
			}
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Whether to check for updates during startup.
		/// </summary>
		[ConfigurationProperty("CheckForUpdates", DefaultValue = true)]
		public bool CheckForUpdates
		{
			get { return (bool)this[CheckForUpdatesProp]; }
			set { this[CheckForUpdatesProp] = value; }
		}

		/// <summary>
		/// Update frequency in hours.
		/// </summary>
		[ConfigurationProperty("CheckFrequency", DefaultValue = 1)]
		public int CheckFrequency
		{
			// Value is in hours; nothing here rejects zero or negative numbers.
			get { return (int)this[CheckFrequencyProp]; }
			set { this[CheckFrequencyProp] = value; }
		}

		/// <summary>
		/// Update check mode.
		/// </summary>
		[ConfigurationProperty("CheckMode", DefaultValue = UpdatesCheckMode.CheckEveryStart)]
		public UpdatesCheckMode CheckMode
		{
			get { return (UpdatesCheckMode)this[CheckModeProp]; }
			set { this[CheckModeProp] = value; }
		}

		/// <summary>
		/// Last check date.
		/// </summary>
		[ConfigurationProperty("LastChecked", DefaultValue = null)]
		public DateTime? LastChecked
		{
			// The cast to DateTime? returns null when the setting is absent.
			get { return (DateTime?)this[LastCheckedProp]; }
			set { this[LastCheckedProp] = value; }
		}

		/// <summary>
		/// Version that user had skipped.
		/// </summary>
		[ConfigurationProperty("SkippedVersion", DefaultValue = null)]
		public Version SkippedVersion
		{
			// May be null when the user has skipped nothing.
			get { return (Version)this[SkippedVersionProp]; }
			set { this[SkippedVersionProp] = value; }
		}

		/// <summary>
		/// Update channel.
		/// </summary>
		[ConfigurationProperty("UpdateChannel", DefaultValue = "")]
		public string UpdateChannel
		{
			// Empty by default, not null.
			get { return (string)this[UpdateChannelProp]; }
			set { this[UpdateChannelProp] = value; }
		}
		#endregion

		#region OnDeserializeUnrecognizedAttribute
		/// <summary>
		/// This method gets called when the runtime deserializer encounters an unknown attribute while it is deserializing.
		/// </summary>
		/// <param name="name">The name of the unrecognized attribute encountered while deserializing.</param>
		/// <param name="value">The value that is associated with the unrecognized attribute.</param>
		/// <returns><see langword="true"/> if an unknown attribute has been successfully handled; otherwise, <see langword="false"/>. The default is <see langword="false"/>.</returns>
		protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
		{
			// Ignore all unrecognized attributes
			return true;
		}
		#endregion
	}
}
