/*
 * Defines two configuration elements: one stores a file entry (filename plus pinned flag), the
 * other a sort setting (field name, direction, group-by flag) in a .NET configuration file. Each
 * class builds its ConfigurationProperty objects once in a static constructor and exposes them
 * through the Properties override. Every public property reads and writes the base indexer with
 * those same objects. A FileConfigElement can also be filled from a RecentItem by copying its two
 * values.
 */
using System.Configuration;
using System.ComponentModel;

/// <summary>
/// Represents a configuration element within a configuration file.
/// </summary>
public sealed class FileConfigElement : ConfigurationElement
{
	/// <summary>
	/// Shared by all instances; the base indexer keys values by these objects, so getters and
	/// setters must use these same instances.
	/// </summary>
	private static readonly ConfigurationProperty filename;
	private static readonly ConfigurationProperty pinned;
	private static readonly ConfigurationPropertyCollection properties;

	static FileConfigElement()
	{
		// Filename is required and is the element's key, so it identifies the entry within a keyed
		// collection and has no default.
		filename = new ConfigurationProperty(
			"Filename",
			typeof(string),
			null,
			ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);
		// Pinned is optional and reads as false when absent.
		pinned = new ConfigurationProperty(
			"Pinned",
			typeof(bool),
			false,
			ConfigurationPropertyOptions.None);

		var propertyCollection = new ConfigurationPropertyCollection();
		propertyCollection.Add(filename);
		propertyCollection.Add(pinned);
		properties = propertyCollection;
	}

	public FileConfigElement()
	{
	}

	/// <summary>
	/// Copies the recent item's two values; item must not be null, since it is dereferenced without
	/// a check.
	/// </summary>
	public FileConfigElement(Fb2Library.RecentItem item)
	{
		Filename = item.Filename;
		Pinned = item.Pinned;
	}

	/// <summary>
	/// Returns the static collection, so the configuration system sees exactly the properties built
	/// above.
	/// </summary>
	protected override ConfigurationPropertyCollection Properties { get { return properties; } }

	[ConfigurationProperty("Filename", IsRequired = true, IsKey = true)]
	public string Filename
	{
		// A missing Filename yields null here, since the property was created with a null default.
		get { return (string)base[filename]; }
		set { base[filename] = value; }
	}

	[ConfigurationProperty("Pinned", IsRequired = false, DefaultValue = false)]
	public bool Pinned
	{
		get { return (bool)base[pinned]; }
		set { base[pinned] = value; }
	}
}

/// <summary>
/// Sort setting: FieldName is created as required and as the key, Direction falls back to Ascending
/// and IsGroupBy to false when absent.
/// </summary>
public sealed class SortConfigElement : ConfigurationElement
{
	private static readonly ConfigurationProperty fieldName;
	private static readonly ConfigurationProperty direction;
	private static readonly ConfigurationProperty isGroupBy;
	private static readonly ConfigurationPropertyCollection properties;

	static SortConfigElement()
	{
		fieldName = new ConfigurationProperty(
			"FieldName",
			typeof(string),
			null,
			ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);
		direction = new ConfigurationProperty(
			"Direction",
			typeof(ListSortDirection),
			ListSortDirection.Ascending,
			ConfigurationPropertyOptions.None);
		isGroupBy = new ConfigurationProperty(
			"IsGroupBy",
			typeof(bool),
			false,
			ConfigurationPropertyOptions.None);

		var propertyCollection = new ConfigurationPropertyCollection();
		propertyCollection.Add(fieldName);
		propertyCollection.Add(direction);
		propertyCollection.Add(isGroupBy);
		properties = propertyCollection;
	}

	protected override ConfigurationPropertyCollection Properties { get { return properties; } }

	[ConfigurationProperty("FieldName", DefaultValue = null)]
	public string FieldName
	{
		get { return (string)base[fieldName]; }
		set { base[fieldName] = value; }
	}

	[ConfigurationProperty("Direction", DefaultValue = ListSortDirection.Ascending)]
	public ListSortDirection Direction
	{
		get { return (ListSortDirection)base[direction]; }
		set { base[direction] = value; }
	}

	[ConfigurationProperty("IsGroupBy", DefaultValue = false)]
	public bool IsGroupBy
	{
		get { return (bool)base[isGroupBy]; }
		set { base[isGroupBy] = value; }
	}
}
