/*
 * Maps one remembered server entry of the configuration to a typed Server property, with the
 * descriptor built once in the static constructor and returned by Properties.
 */
using System.Configuration;

namespace Fb2Library.Config
{
	/// <summary>
	/// One server the connect dialog has connected to, by name.
	/// </summary>
	public class RecentServerElement : ConfigurationElement
	{
		private static readonly ConfigurationPropertyCollection properties;
		private static readonly ConfigurationProperty propServer;

		static RecentServerElement()
		{
			// The server name is both key and required, so duplicates are told apart by name.
			propServer = new ConfigurationProperty("Server", typeof(string), null, ConfigurationPropertyOptions.IsKey | ConfigurationPropertyOptions.IsRequired);
			properties = new ConfigurationPropertyCollection { propServer };
		}

		[ConfigurationProperty("Server", IsKey = true, IsRequired = true)]
		public string Server
		{
			get { return (string)base[propServer]; }
			set { base[propServer] = value; }
		}

		protected override ConfigurationPropertyCollection Properties
		{
			get { return properties; }
		}
	}
}
