/*
 * Defines a section for the recently used items list. It has one property, Items, a collection
 * that is also declared as the default collection in its attribute. The Properties override
 * returns the statically built descriptor collection.
 */
using System.Configuration;

namespace Fb2Library.Config
{
	public sealed class MruListConfigSection : ConfigurationSection
	{
		private static readonly ConfigurationProperty _items;
		private static readonly ConfigurationPropertyCollection _properties;
		static MruListConfigSection()
		{
			// No default value is given. The collection is read through the Items indexer.
			_items = new ConfigurationProperty("Items", typeof(RecentItemElementCollection));
			var properties = new ConfigurationPropertyCollection();
			properties.Add(_items);
			_properties = properties;
		}

		protected override ConfigurationPropertyCollection Properties
		{
			get { return _properties; }
		}

		[ConfigurationProperty("Items", IsDefaultCollection = true)]
		public RecentItemElementCollection Items
		{
			get { return (RecentItemElementCollection)this[_items]; }
		}
	}
}
