/*
 * Defines a configuration element with one string attribute, Path, defaulting to null; the static
 * property object is shared by all instances and exposed through the Properties override.
 */
using System.Configuration;

namespace Fb2Library.Config
{
	public class PathConfigurationElement : ConfigurationElement
	{
		private static readonly ConfigurationPropertyCollection properties;
		private static readonly ConfigurationProperty propPath;

		static PathConfigurationElement()
		{
			propPath = new ConfigurationProperty("Path", typeof(string), null, ConfigurationPropertyOptions.None);
			properties = new ConfigurationPropertyCollection { propPath };
		}

		[ConfigurationProperty("Path")]
		public string Path
		{
			get { return (string)base[propPath]; }
			set { base[propPath] = value; }
		}

		protected override ConfigurationPropertyCollection Properties
		{
			get { return properties; }
		}
	}
}
