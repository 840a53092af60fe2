/*
 * Maps one mirror entry of the configuration to typed properties. The static constructor builds
 * the three property descriptors once, and Properties hands that collection to the configuration
 * system, which reads and writes the element through it.
 */
using System.Configuration;

namespace Fb2Library.Config
{
	/// <summary>
	/// One mirror of an online library: its address, whether it is used, and the proxy it is
	/// reached through.
	/// </summary>
	public class MirrorConfigElement : ConfigurationElement
	{
		private static readonly ConfigurationPropertyCollection properties;
		private static readonly ConfigurationProperty propUrl;
		private static readonly ConfigurationProperty propIsEnabled;
		private static readonly ConfigurationProperty propProxy;

		static MirrorConfigElement()
		{
			// As the key, the address tells mirror entries in a collection apart; an entry without
			// it fails to load.
			propUrl = new ConfigurationProperty("Url", typeof(string), null, ConfigurationPropertyOptions.IsKey | ConfigurationPropertyOptions.IsRequired);
			// An entry that leaves out the attribute counts as enabled.
			propIsEnabled = new ConfigurationProperty("IsEnabled", typeof(bool), true, ConfigurationPropertyOptions.None);
			propProxy = new ConfigurationProperty("Proxy", typeof(ProxySettingsElement), null, ConfigurationPropertyOptions.None);
			properties = new ConfigurationPropertyCollection { propUrl, propIsEnabled, propProxy };
		}

		[ConfigurationProperty("Url", IsKey = true, IsRequired = true)]
		public string Url
		{
			get { return (string)base[propUrl]; }
			set { base[propUrl] = value; }
		}

		[ConfigurationProperty("IsEnabled", DefaultValue = true)]
		public bool IsEnabled
		{
			get { return (bool)base[propIsEnabled]; }
			set { base[propIsEnabled] = value; }
		}

		[ConfigurationProperty("Proxy")]
		public ProxySettingsElement Proxy
		{
			// No setter: the nested proxy element is changed through its own properties.
			get { return (ProxySettingsElement)base[propProxy]; }
		}

		protected override ConfigurationPropertyCollection Properties
		{
			get { return properties; }
		}
	}
}
