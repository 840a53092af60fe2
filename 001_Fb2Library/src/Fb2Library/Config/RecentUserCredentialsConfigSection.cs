/*
 * Defines a configuration section holding one collection of recent user credentials under Items,
 * which defaults to null and, unlike the recent server list, can be replaced through its setter;
 * the static property objects are exposed by the Properties override.
 */
using System.Configuration;

namespace Fb2Library.Config
{
	public sealed class RecentUserCredentialsConfigSection : ConfigurationSection
	{
		private static readonly ConfigurationProperty propItems;
		private static readonly ConfigurationPropertyCollection properties;

		static RecentUserCredentialsConfigSection()
		{
			propItems = new ConfigurationProperty("Items", typeof(RecentUserCredentialsElementCollection), null, ConfigurationPropertyOptions.None);
			properties = new ConfigurationPropertyCollection { propItems };
		}

		protected override ConfigurationPropertyCollection Properties
		{
			get { return properties; }
		}

		[ConfigurationProperty("Items", DefaultValue = null)]
		public RecentUserCredentialsElementCollection Items
		{
			get { return (RecentUserCredentialsElementCollection)base[propItems]; }
			set { base[propItems] = value; }
		}
	}
}
