/*
 * Configuration element for one grid column, holding a required key FieldName, an IsVisible flag
 * that defaults to true and an optional Width. The property descriptors are built once in the
 * static constructor and returned by the Properties override. Each public accessor reads and
 * writes the base indexer through those same descriptor objects.
 */
using System.Configuration;

public sealed class ColumnElement : ConfigurationElement   {
	private static readonly ConfigurationProperty _FieldNameProperty;
	private static readonly ConfigurationProperty _IsVisibleProperty;
	private static readonly ConfigurationProperty _WidthProperty;
	private static readonly ConfigurationPropertyCollection _Properties;

	static ColumnElement()	 {
		// IsKey makes FieldName the identity of this element within its parent collection.
		_FieldNameProperty = new ConfigurationProperty("FieldName", typeof(string), null, ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);
		_IsVisibleProperty = new ConfigurationProperty("IsVisible", typeof(bool), true, ConfigurationPropertyOptions.None);
		// Width is a nullable double with a null default, so an absent attribute reads back as
		// null rather than zero.
		_WidthProperty = new ConfigurationProperty("Width", typeof(double?), null, ConfigurationPropertyOptions.None);

		// Only descriptors added here are known to the element, so a new setting needs an entry
		// here as well as an accessor.
		ConfigurationPropertyCollection properties = new ConfigurationPropertyCollection();
		properties.Add(_FieldNameProperty);
		properties.Add(_IsVisibleProperty);
		properties.Add(_WidthProperty);
		_Properties = properties;
	}

	protected override ConfigurationPropertyCollection Properties {
		get { return _Properties; }
	}

	[ConfigurationProperty("FieldName", DefaultValue = null)]
	public string FieldName   {
		get   { return ((string)(base[_FieldNameProperty])); }
		set   { base[_FieldNameProperty] = value; }
	}

	[ConfigurationProperty("IsVisible", DefaultValue = true)]
	public bool IsVisible   {
		get   { return ((bool)(base[_IsVisibleProperty])); }
		set   { base[_IsVisibleProperty] = value; }
	}

	[ConfigurationProperty("Width", DefaultValue = null)]
	public double? Width   {
		get   { return ((double?)(base[_WidthProperty])); }
		set   { base[_WidthProperty] = value; }
	}
}
