/*
 * A keyed collection of Database elements, keyed by each element's Id, with add, remove and clear
 * entries allowed. It also presents itself as a collection of IDatabaseSettingsElement.
 */
using System;
using System.Configuration;

namespace Fb2Library.Config {
	[ConfigurationCollection(typeof(DatabaseConfigElement), AddItemName = "Database")]
	public class DatabaseSettingsElementCollection: ConfigurationElementCollection<string, DatabaseConfigElement>, IConfigurationElementCollection<string, IDatabaseSettingsElement> {
		
		public override ConfigurationElementCollectionType CollectionType {
			get {
				return ConfigurationElementCollectionType.AddRemoveClearMap;
			}
		}
		
		protected override string ElementName {
			get { return "Database"; }
		}
		
		protected override String GetElementKey(DatabaseConfigElement element) {
			return element.Id;
		}

		/// <summary>
		/// Both explicit indexers forward to the typed indexers of the base class. Lookups by Id or
		/// by position therefore return the same DatabaseConfigElement, seen through its interface.
		/// </summary>
		IDatabaseSettingsElement IConfigurationElementCollection<string, IDatabaseSettingsElement>.this[string id] {
			get { return this[id]; }
		}

		IDatabaseSettingsElement IConfigurationElementCollection<string, IDatabaseSettingsElement>.this[int index] {
			get { return this[index]; }
		}
	}
}
