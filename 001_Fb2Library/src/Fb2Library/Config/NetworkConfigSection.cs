/*
 * Defines the network settings section: HTTP proxy settings, a folder for downloads, a switch for
 * renaming downloads and the working mode, which defaults to Online. Descriptors are built once in
 * the static constructor and returned by the Properties override. DownloadsPath uses the same
 * CheckPath defaulting as the import settings section. Unknown attributes are accepted silently.
 * CreateProxy turns the stored proxy settings into an IWebProxy.
 */
using System.Configuration;
using System.Net;
using Fb2Library.Providers;

namespace Fb2Library.Config
{
	public sealed class NetworkConfigSection : ConfigurationSection
	{
		public const string Name = "NetworkConfig";

		private static readonly ConfigurationPropertyCollection _properties;
		private static readonly ConfigurationProperty _httpProxy;
		private static readonly ConfigurationProperty _downloadsPath;
		private static readonly ConfigurationProperty _renameDownloads;
		private static readonly ConfigurationProperty _workingMode;

		static NetworkConfigSection()
		{
			_httpProxy = new ConfigurationProperty("HttpProxy", typeof(ProxySettingsElement));
			// The default string uses the $(LibraryData) token rather than the $(LibraryPath)
			// token used by the import folders. PathConfigurationElementConverter is passed so the
			// string can be converted to PathConfigurationElement.
			_downloadsPath = new ConfigurationProperty("DownloadsPath", typeof(PathConfigurationElement), "$(LibraryData)\\Downloads", new PathConfigurationElementConverter(), null, ConfigurationPropertyOptions.None);
			_renameDownloads = new ConfigurationProperty("RenameDownloads", typeof(bool), true);
			_workingMode = new ConfigurationProperty("WorkingMode", typeof(NetworkStatus), NetworkStatus.Online);
			var properties = new ConfigurationPropertyCollection();
			properties.Add(_httpProxy);
			properties.Add(_downloadsPath);
			properties.Add(_renameDownloads);
			properties.Add(_workingMode);
			_properties = properties;
		}

		/// <summary>
		/// Returning true marks every unknown attribute as handled, so a file with extra attributes
		/// on this section loads without a configuration error.
		/// </summary>
		protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
		{
			return true;
		}

		[ConfigurationProperty("HttpProxy", DefaultValue = null)]
		public ProxySettingsElement HttpProxy
		{
			get { return (ProxySettingsElement) base[_httpProxy]; }
			set { base[_httpProxy] = value; }
		}

		/// <summary>
		/// When the file leaves Path unset, this copies the Path of the descriptor's default
		/// element onto the live element. Values set explicitly are left alone, and a default that
		/// is not an element changes nothing.
		/// </summary>
		private PathConfigurationElement CheckPath(ConfigurationProperty property)
		{
			var result = (PathConfigurationElement) base[property];
			var info = result.ElementInformation.Properties["Path"];
			if (info != null && info.ValueOrigin == PropertyValueOrigin.Default)
			{
				ConfigurationElement basePath = property.DefaultValue as ConfigurationElement;
				if (basePath != null)
				{
					PropertyInformation pi = basePath.ElementInformation.Properties["Path"];
					if (pi != null)
						result.Path = (string) pi.Value;
				}
			}
			return result;
		}

		[ConfigurationProperty("DownloadsPath", DefaultValue = "$(LibraryData)\\Downloads")]
		public PathConfigurationElement DownloadsPath
		{
			get { return CheckPath(_downloadsPath); }
		}

		[ConfigurationProperty("RenameDownloads", DefaultValue = true)]
		public bool RenameDownloads
		{
			get { return (bool) base[_renameDownloads]; }
			set { base[_renameDownloads] = value; }
		}

		[ConfigurationProperty("WorkingMode", DefaultValue = NetworkStatus.Online)]
		public NetworkStatus WorkingMode
		{
			get { return (NetworkStatus) base[_workingMode]; }
			set { base[_workingMode] = value; }
		}

		protected override ConfigurationPropertyCollection Properties
		{
			get { return _properties; }
		}

		/// <summary>
		/// The proxy is built by the ProxySettingsElement's own CreateWebProxy method. This method
		/// adds no checks or caching, so each call returns whatever that method produces.
		/// </summary>
		public IWebProxy CreateProxy()
		{
			var element = HttpProxy;
			return element.CreateWebProxy();
		}
	}
}
