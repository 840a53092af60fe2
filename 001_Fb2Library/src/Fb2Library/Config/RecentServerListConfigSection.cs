/*
 * Defines a configuration section holding a single collection of recent servers under the name
 * Items; the property has only a getter, so callers change the list through the returned
 * collection rather than replacing it.
 */
using System.Configuration;

namespace Fb2Library.Config
{
	public sealed class RecentServerListConfigSection : ConfigurationSection
	{
		private static readonly ConfigurationProperty propItems;
		private static readonly ConfigurationPropertyCollection properties;

		static RecentServerListConfigSection()
		{
			propItems = new ConfigurationProperty("Items", typeof(RecentServerElementCollection), null, ConfigurationPropertyOptions.None);
			properties = new ConfigurationPropertyCollection { propItems };
		}

		protected override ConfigurationPropertyCollection Properties
		{
			get { return properties; }
		}

		[ConfigurationProperty("Items", IsDefaultCollection = true)]
		public RecentServerElementCollection Items
		{
			get { return (RecentServerElementCollection)base[propItems]; }
		}
	}
}
