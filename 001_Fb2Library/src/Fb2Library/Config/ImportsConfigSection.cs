/*
 * Defines the import settings section: a switch to skip the duplicate check, five folder paths, a
 * filter string and a flag to keep sequence order. Every property descriptor is built once in the
 * static constructor and returned from the Properties override, so the configuration runtime reads
 * and writes through that collection. The attributes on the public properties repeat the same
 * names and defaults. The folder getters go through CheckPath, which puts the declared default
 * path onto an element whose Path was never set.
 */
using System.Configuration;

namespace Fb2Library.Config
{
	public sealed class ImportsConfigSection : ConfigurationSection
	{
		private static readonly ConfigurationProperty _dontCheckForDuplicate;
		private static readonly ConfigurationProperty _badPath;
		private static readonly ConfigurationProperty _tempPath;
		private static readonly ConfigurationProperty _sourcesPath;
		private static readonly ConfigurationProperty _dupesPath;
		private static readonly ConfigurationProperty _oldPath;
		private static readonly ConfigurationProperty _filter;
		private static readonly ConfigurationProperty _preserveSequenceOrder;
		private static readonly ConfigurationPropertyCollection _properties;
		static ImportsConfigSection()
		{
			_dontCheckForDuplicate = new ConfigurationProperty("DontCheckForDuplicate", typeof (bool), false);
			// The default is given as a string, and PathConfigurationElementConverter is passed so
			// the configuration system can convert between that string and
			// PathConfigurationElement. The $(LibraryPath) token is stored as it is here. The four
			// path properties below follow the same pattern.
			_badPath = new ConfigurationProperty("BadPath", typeof (PathConfigurationElement), "$(LibraryPath)\\Bad", new PathConfigurationElementConverter(), null, ConfigurationPropertyOptions.None);
			_tempPath = new ConfigurationProperty("TempPath", typeof (PathConfigurationElement), "$(LibraryPath)\\Temp", new PathConfigurationElementConverter(), null, ConfigurationPropertyOptions.None);
			_sourcesPath = new ConfigurationProperty("SourcesPath", typeof (PathConfigurationElement), "$(LibraryPath)\\Sources", new PathConfigurationElementConverter(), null, ConfigurationPropertyOptions.None);
			_dupesPath = new ConfigurationProperty("DupesPath", typeof (PathConfigurationElement), "$(LibraryPath)\\Dupes", new PathConfigurationElementConverter(), null, ConfigurationPropertyOptions.None);
			_oldPath = new ConfigurationProperty("OldPath", typeof (PathConfigurationElement), "$(LibraryPath)\\Old", new PathConfigurationElementConverter(), null, ConfigurationPropertyOptions.None);
			// Filter has no default value, so callers should not assume it holds text when the
			// file omits it.
			_filter = new ConfigurationProperty("Filter", typeof (string), null);
			_preserveSequenceOrder = new ConfigurationProperty("PreserveSequenceOrder", typeof(bool), false);
			// The descriptors are gathered into a local collection and published to the static
			// field only once the collection is complete.
			var properties = new ConfigurationPropertyCollection();
			properties.Add(_dontCheckForDuplicate);
			properties.Add(_badPath);
			properties.Add(_tempPath);
			properties.Add(_sourcesPath);
			properties.Add(_dupesPath);
			properties.Add(_oldPath);
			properties.Add(_filter);
			properties.Add(_preserveSequenceOrder);
			_properties = properties;
		}
		protected override ConfigurationPropertyCollection Properties
		{
			get { return _properties; }
		}
		[ConfigurationProperty("DontCheckForDuplicate", DefaultValue = false)]
		public bool DontCheckForDuplicate
		{
			get { return (bool) base[_dontCheckForDuplicate]; }
			set { base[_dontCheckForDuplicate] = value; }
		}
		/// <summary>
		/// The element returned by base[property] can report its Path as coming from the default.
		/// This happens, for example, when the file has no BadPath entry. In that case the method
		/// reads Path from the descriptor's DefaultValue, if that value is a ConfigurationElement,
		/// and copies it onto the result. If the default is not an element, or has no Path
		/// property, the result is returned unchanged. The copy changes the live element, so later
		/// reads see the same string.
		/// </summary>
		private PathConfigurationElement CheckPath(ConfigurationProperty property)
		{
			var result = (PathConfigurationElement) base[property];
			var info = result.ElementInformation.Properties["Path"];
			// ValueOrigin Default means the value came neither from this file nor from a parent
			// file. Values that were set explicitly are never overwritten.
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
		[ConfigurationProperty("BadPath", DefaultValue = "$(LibraryPath)\\Bad")]
		public PathConfigurationElement BadPath
		{
			get { return CheckPath(_badPath); }
		}
		[ConfigurationProperty("TempPath", DefaultValue = "$(LibraryPath)\\Temp")]
		public PathConfigurationElement TempPath
		{
			get { return CheckPath(_tempPath); }
		}
		[ConfigurationProperty("SourcesPath", DefaultValue = "$(LibraryPath)\\Sources")]
		public PathConfigurationElement SourcesPath
		{
			get { return CheckPath(_sourcesPath); }
		}
		[ConfigurationProperty("DupesPath", DefaultValue = "$(LibraryPath)\\Dupes")]
		public PathConfigurationElement DupesPath
		{
			get { return CheckPath(_dupesPath); }
		}
		[ConfigurationProperty("OldPath", DefaultValue = "$(LibraryPath)\\Old")]
		public PathConfigurationElement OldPath
		{
			get { return CheckPath(_oldPath); }
		}
		[ConfigurationProperty("Filter", DefaultValue = null)]
		public string Filter
		{
			get { return (string) base[_filter]; }
			set { base[_filter] = value; }
		}
		[ConfigurationProperty("PreserveSequenceOrder", DefaultValue = false)]
		public bool PreserveSequenceOrder
		{
			get { return (bool) base[_preserveSequenceOrder]; }
			set { base[_preserveSequenceOrder] = value; }
		}
	}
}
