/*
 * Declares the configuration section that holds the user's menu entries as a single element
 * collection, using the programmatic property model: the static constructor builds the property
 * list once, and the Properties override hands that list to the configuration system.
 */
using System.Collections.ObjectModel;
using System.Configuration;

namespace Fb2Library.Config
{
	/// <summary>
	/// Configuration section for per-user settings.
	/// </summary>
	public sealed class UserMenuConfigSection : ConfigurationSection
	{
		public const string SectionName = "UserMenuSection";

		#region Static constructor
		/// <summary>
		/// Static constructor.
		/// </summary>
		static UserMenuConfigSection()
		{
			// Items reads this property, so the collection it yields is the one the section
			// wrapper copies entries from and writes them back to.
			EntriesProp = new ConfigurationProperty(StringTable.ejy(2004208042), typeof(UserMenuEntryElementCollection), null);
			PropertyCollection = new ConfigurationPropertyCollection {EntriesProp};
		}
		#endregion

		#region Internal static properties
		private static readonly ConfigurationProperty EntriesProp;
		private static readonly ConfigurationPropertyCollection PropertyCollection;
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
		/// Collection of user menu entries.
		/// </summary>
		[ConfigurationProperty("Items", IsDefaultCollection = true)]
		public UserMenuEntryElementCollection Items
		{
			get { return (UserMenuEntryElementCollection)this[EntriesProp]; }
		}
		#endregion
	}
}
