/*
 * A configuration section whose only content is a Databases collection of DatabaseConfigElement
 * entries. It exposes that collection in two ways: typed through Databases, and through
 * IDatabaseConfigSection as element interfaces. Both are backed by the same base-indexer slot, set
 * up once in the static constructor.
 */
using System.Configuration;

namespace Fb2Library.Config {
	public sealed class DatabaseConfigSection: ConfigurationSection, IDatabaseConfigSection {
		private static readonly System.Configuration.ConfigurationProperty c_databasesProp;
		private static readonly System.Configuration.ConfigurationPropertyCollection c_properties;
		
		
		static DatabaseConfigSection() {
			c_databasesProp = new System.Configuration.ConfigurationProperty(
					"Databases"
					, typeof(Fb2Library.Config.DatabaseSettingsElementCollection), null/* default value */, System.Configuration.ConfigurationPropertyOptions.None/*flags*/);
			System.Configuration.ConfigurationPropertyCollection properties = new System.Configuration.ConfigurationPropertyCollection();
			properties.Add(c_databasesProp);
			c_properties = properties;
		}
		
		protected override System.Configuration.ConfigurationPropertyCollection Properties {
			get {
				return c_properties;
			}
		}
		
		[System.Configuration.ConfigurationProperty("Databases", DefaultValue = (System.String)null)]
		public Fb2Library.Config.DatabaseSettingsElementCollection Databases {
			get {
				return (Fb2Library.Config.DatabaseSettingsElementCollection)(base[c_databasesProp]);
			}
			set {
				base[c_databasesProp] = value;
			}
		}

		/// <summary>
		/// Returns the same object as Databases. The conversion compiles because the collection
		/// class implements this interface collection type.
		/// </summary>
		IConfigurationElementCollection<string, IDatabaseSettingsElement> IDatabaseConfigSection.Databases {
			get { return Databases; }
		}
	}
}
