/*
 * Layout configuration element that records one grid splitter: its required key Id, the Left and
 * Right sizes, and whether it is collapsed. It is exported under the name GridSplitterLayout, and
 * ElementName returns the same string. ElementKey reads and writes Id.
 */
using System.Configuration;
using Fb2Library.Config;

[LayoutElementExport("GridSplitterLayout", typeof(GridSplitterLayoutElement))]
public sealed class GridSplitterLayoutElement : LayoutElement   {
	private static readonly ConfigurationProperty _IdProperty;
	private static readonly ConfigurationProperty _LeftProperty;
	private static readonly ConfigurationProperty _RightProperty;
	private static readonly ConfigurationProperty _IsCollapsedProperty;
	private static readonly ConfigurationPropertyCollection _Properties;

	static GridSplitterLayoutElement()	 {
		_IdProperty = new ConfigurationProperty("Id", typeof(string), null, ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);
		// NaN is the default for both sizes, so a missing size can be told apart from a stored
		// zero. Test it with double.IsNaN, because NaN never equals itself.
		_LeftProperty = new ConfigurationProperty("Left", typeof(double), double.NaN, ConfigurationPropertyOptions.None);
		_RightProperty = new ConfigurationProperty("Right", typeof(double), double.NaN, ConfigurationPropertyOptions.None);
		// With no IsCollapsed attribute, the splitter reads as not collapsed.
		_IsCollapsedProperty = new ConfigurationProperty("IsCollapsed", typeof(bool), false, ConfigurationPropertyOptions.None);

		ConfigurationPropertyCollection properties = new ConfigurationPropertyCollection();
		properties.Add(_IdProperty);
		properties.Add(_LeftProperty);
		properties.Add(_RightProperty);
		properties.Add(_IsCollapsedProperty);
		_Properties = properties;
	}

	protected override ConfigurationPropertyCollection Properties {
		get { return _Properties; }
	}

	public override string ElementName   {
		get   { return "GridSplitterLayout"; }
	}

	/// <summary>
	/// ElementKey is another name for Id, so setting either one changes the same stored value.
	/// </summary>
	public override string ElementKey   {
		get   { return Id; }
		set   { Id = value; }
	}

	[ConfigurationProperty("Id", DefaultValue = null)]
	public string Id   {
		get   { return ((string)(base[_IdProperty])); }
		set   { base[_IdProperty] = value; }
	}

	[ConfigurationProperty("Left", DefaultValue = double.NaN)]
	public double Left   {
		get   { return ((double)(base[_LeftProperty])); }
		set   { base[_LeftProperty] = value; }
	}

	[ConfigurationProperty("Right", DefaultValue = double.NaN)]
	public double Right   {
		get   { return ((double)(base[_RightProperty])); }
		set   { base[_RightProperty] = value; }
	}

	[ConfigurationProperty("IsCollapsed", DefaultValue = false)]
	public bool IsCollapsed   {
		get   { return ((bool)(base[_IsCollapsedProperty])); }
		set   { base[_IsCollapsedProperty] = value; }
	}
}
