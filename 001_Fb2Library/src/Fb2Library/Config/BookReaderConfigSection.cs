/*
 * A configuration section holding a collection of reader styles under the Styles element. It also
 * guarantees an entry whose Id is Default. The static constructor builds the single property once,
 * and Properties hands that collection to the runtime. DefaultStyle looks up or creates the
 * Default entry inside that collection.
 */
using System.Configuration;

namespace Fb2Library.Config {
	public sealed class BookReaderConfigSection: ConfigurationSection {
		/// <summary>
		/// The name the reader and its option page keep the section under.
		/// </summary>
		public const string DefaultSectionName = "bookReaderSettings";

		private static readonly System.Configuration.ConfigurationProperty c_stylesProp;
		private static readonly System.Configuration.ConfigurationPropertyCollection c_properties;
		
		
		static BookReaderConfigSection() {
			c_stylesProp = new System.Configuration.ConfigurationProperty(
					"Styles", typeof(StyleSetCollection), null/* default value */, System.Configuration.ConfigurationPropertyOptions.None/*flags*/);
			System.Configuration.ConfigurationPropertyCollection properties = new System.Configuration.ConfigurationPropertyCollection();
			properties.Add(c_stylesProp);
			c_properties = properties;
		}

		protected override System.Configuration.ConfigurationPropertyCollection Properties {
			get {
				return c_properties;
			}
		}

		[System.Configuration.ConfigurationProperty("Styles", DefaultValue = (System.String)null)]
		public StyleSetCollection Styles {
			get {
				return (StyleSetCollection)base[c_stylesProp];
			}
		}

		public StyleConfigElement DefaultStyle {
			get {
				// Reading this property can change the section. When no Default entry exists, a
				// new one is added to Styles, so every later read returns that same element
				// instead of creating another.
				StyleConfigElement defaultStyleSet = Styles["Default"];
				if (defaultStyleSet == null) {
					defaultStyleSet = new StyleConfigElement();
					defaultStyleSet.Id = "Default";
					Styles.Add(defaultStyleSet);
				}
				return defaultStyleSet;
			}
		}
	}
}
