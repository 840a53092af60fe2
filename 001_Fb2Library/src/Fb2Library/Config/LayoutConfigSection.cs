/*
 * Defines a layout section whose single property is a collection of view layout elements. The
 * descriptor has an empty name and IsDefaultCollection, so the layout entries sit directly inside
 * the section element with no wrapping element.
 */
using System.Configuration;

namespace Fb2Library.Config
{
	public sealed class LayoutConfigSection : ConfigurationSection
	{
		private static readonly ConfigurationProperty _layout;
		private static readonly ConfigurationPropertyCollection _properties;
		static LayoutConfigSection()
		{
			_layout = new ConfigurationProperty(string.Empty, typeof(ViewLayoutElementCollection), null, ConfigurationPropertyOptions.IsDefaultCollection);
			var properties = new ConfigurationPropertyCollection();
			properties.Add(_layout);
			_properties = properties;
		}

		protected override ConfigurationPropertyCollection Properties
		{
			get { return _properties; }
		}

		[ConfigurationProperty("", DefaultValue = null)]
		public ViewLayoutElementCollection Layouts
		{
			get { return (ViewLayoutElementCollection)base[_layout]; }
		}
	}
}
