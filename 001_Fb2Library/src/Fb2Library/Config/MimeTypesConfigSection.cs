/*
 * Defines a section holding a single collection of content type entries, read through the
 * ContentTypes descriptor. That descriptor is marked IsDefaultCollection, so the entries can
 * appear directly inside the section element.
 */
using System.Configuration;

namespace Fb2Library.Config
{
	public sealed class MimeTypesConfigSection : ConfigurationSection
	{
		private static readonly ConfigurationProperty _contentTypes;
		private static readonly ConfigurationPropertyCollection _properties;
		static MimeTypesConfigSection()
		{
			_contentTypes = new ConfigurationProperty("ContentTypes", typeof(ContentTypeElementCollection), null, ConfigurationPropertyOptions.IsDefaultCollection);
			var properties = new ConfigurationPropertyCollection();
			properties.Add(_contentTypes);
			_properties = properties;
		}

		[ConfigurationProperty("ContentTypes", IsDefaultCollection = true)]
		public ContentTypeElementCollection ContentTypes
		{
			get { return (ContentTypeElementCollection)base[_contentTypes]; }
		}
	}
}
