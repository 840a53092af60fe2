/*
 * Defines a .NET configuration section with two integer settings, ConnectionTimeout defaulting to
 * 15 and CommandTimeout defaulting to 30. Static ConfigurationProperty objects are built once in
 * the static constructor and exposed through the Properties override, and the typed properties
 * read and write values through the base indexer using those same objects.
 */
using System.Configuration;

namespace Fb2Library.SqlServer.Config
{
	public class SqlServerModuleConfigSection : ConfigurationSection
	{
		public static readonly ConfigurationProperty connectionTimeout;
		public static readonly ConfigurationProperty commandTimeout;
		private static readonly ConfigurationPropertyCollection properties;

		static SqlServerModuleConfigSection()
		{
			connectionTimeout = new ConfigurationProperty("ConnectionTimeout", typeof(int), 15, ConfigurationPropertyOptions.None);
			commandTimeout = new ConfigurationProperty("CommandTimeout", typeof(int), 30, ConfigurationPropertyOptions.None);
			// Properties returns this collection, so the base indexer below recognises only these
			// two keys.
			properties = new ConfigurationPropertyCollection { connectionTimeout, commandTimeout };
		}

		protected override ConfigurationPropertyCollection Properties
		{
			get
			{
				return properties;
			}
		}

		/// <summary>
		/// The attribute repeats the name and default from the static descriptor; the getter and
		/// setter go through the descriptor, not the attribute.
		/// </summary>
		[ConfigurationProperty("ConnectionTimeout", DefaultValue=15)]
		public int ConnectionTimeout
		{
			get
			{
				return (int)base[connectionTimeout];
			}
			set
			{
				base[connectionTimeout] = value;
			}
		}

		[ConfigurationProperty("CommandTimeout", DefaultValue=30)]
		public int CommandTimeout
		{
			get
			{
				return (int)base[commandTimeout];
			}
			set
			{
				base[commandTimeout] = value;
			}
		}
	}
}
