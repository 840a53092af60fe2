/*
 * Extends the window geometry section with one extra setting, IsRibbonMinimized. The property
 * collection is built lazily for each instance, under a lock, on first access. It copies every
 * property from the base section and then adds the extra descriptor, so the base settings keep
 * working unchanged.
 */
using System.Configuration;

namespace Fb2Library.Config
{
	public sealed class MainWindowConfigSection : WindowGeometryConfigSection
	{
		private readonly object _syncRootProperties = new object();
		private volatile ConfigurationPropertyCollection _properties;
		private static readonly ConfigurationProperty _isRibbonMinimized;
		static MainWindowConfigSection()
		{
			// The default is false, so the ribbon starts expanded when the setting is missing from
			// the file.
			_isRibbonMinimized = new ConfigurationProperty("IsRibbonMinimized", typeof(bool), false);
		}
		protected override ConfigurationPropertyCollection Properties
		{
			get
			{
				if (_properties == null)
				lock (_syncRootProperties)
					if (_properties == null)
					{
						_properties = new ConfigurationPropertyCollection();
						foreach (ConfigurationProperty property in base.Properties)
							_properties.Add(property);
						_properties.Add(_isRibbonMinimized);
					}
				return _properties;
			}
		}

		[ConfigurationProperty("IsRibbonMinimized", DefaultValue = false)]
		public bool IsRibbonMinimized
		{
			get { return (bool)this[_isRibbonMinimized]; }
			set { this[_isRibbonMinimized] = value; }
		}
	}
}
