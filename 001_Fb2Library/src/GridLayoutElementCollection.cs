/*
 * Configuration collection of GridLayout elements in BasicMap form, with each item keyed by its
 * GridLayoutName.
 */
using System.Configuration;
using System.Xml;
using Fb2Library.Config;

[ConfigurationCollection(typeof(GridLayoutElement), AddItemName="GridLayout")]
public sealed class GridLayoutElementCollection : ConfigurationElementCollection<string, GridLayoutElement> {
	public override ConfigurationElementCollectionType  CollectionType {
		get   { return ConfigurationElementCollectionType.BasicMap; }
	}

	protected override string ElementName {
		get   { return "GridLayout"; }
	}

	protected override string GetElementKey(GridLayoutElement element)  {
		return element.GridLayoutName;
	}

	/// <summary>
	/// Exposes the protected base DeserializeElement to code inside the assembly so that a
	/// collection can be filled from a reader.
	/// </summary>
	internal void DeserializeFromXml(XmlReader reader, bool serializeCollectionKey)   {
		base.DeserializeElement(reader, serializeCollectionKey);
	}
}
