/*
 * Configuration element for a named field layout, keyed by the required FieldLayoutName. It holds
 * two nested collections, Fields and SortedFields. The descriptors are created once in the static
 * constructor and served by the Properties override. Each public property gets and sets its value
 * through the base indexer using those descriptors.
 */
using System.Configuration;
using Fb2Library.Config;

public sealed class FieldLayoutElement : ConfigurationElement   {
	private static readonly ConfigurationProperty _FieldLayoutNameProperty;
	private static readonly ConfigurationProperty _FieldsProperty;
	private static readonly ConfigurationProperty _SortedFieldsProperty;
	private static readonly ConfigurationPropertyCollection _Properties;

	static FieldLayoutElement()	 {
		_FieldLayoutNameProperty = new ConfigurationProperty("FieldLayoutName", typeof(string), null, ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);
		// Both nested collections are declared with a null default value and no options, so
		// neither is required.
		_FieldsProperty = new ConfigurationProperty("Fields", typeof(FieldElementCollection), null, ConfigurationPropertyOptions.None);
		_SortedFieldsProperty = new ConfigurationProperty("SortedFields", typeof(SortedFieldElementCollection), null, ConfigurationPropertyOptions.None);

		// The element recognises only the descriptors added to this collection. Adding a property
		// therefore means creating a descriptor, adding it here and writing its accessor.
		ConfigurationPropertyCollection properties = new ConfigurationPropertyCollection();
		properties.Add(_FieldLayoutNameProperty);
		properties.Add(_FieldsProperty);
		properties.Add(_SortedFieldsProperty);
		_Properties = properties;
	}

	protected override ConfigurationPropertyCollection Properties {
		get { return _Properties; }
	}

	[ConfigurationProperty("FieldLayoutName", DefaultValue = null)]
	public string FieldLayoutName   {
		get   { return ((string)(base[_FieldLayoutNameProperty])); }
		set   { base[_FieldLayoutNameProperty] = value; }
	}

	[ConfigurationProperty("Fields", DefaultValue = null)]
	public FieldElementCollection Fields   {
		get   { return ((FieldElementCollection)(base[_FieldsProperty])); }
		set   { base[_FieldsProperty] = value; }
	}

	[ConfigurationProperty("SortedFields", DefaultValue = null)]
	public SortedFieldElementCollection SortedFields   {
		get   { return ((SortedFieldElementCollection)(base[_SortedFieldsProperty])); }
		set   { base[_SortedFieldsProperty] = value; }
	}
}
