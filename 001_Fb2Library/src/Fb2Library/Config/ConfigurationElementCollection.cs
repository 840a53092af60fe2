/*
 * Declares two keyed configuration collections of the BasicMap type: one holds ColumnElement items
 * keyed by FieldName, the other holds FieldLayoutElement items keyed by FieldLayoutName. Each
 * takes its child element name from StringTable.
 */
namespace Fb2Library.Config{using System.Configuration;[ConfigurationCollection(typeof(ColumnElement),AddItemName="Field")]public class
FieldElementCollection:ConfigurationElementCollection<string,ColumnElement>{public override ConfigurationElementCollectionType CollectionType=>ConfigurationElementCollectionType
.BasicMap;protected override string ElementName=>StringTable.ejy(2004208948);protected override string GetElementKey(ColumnElement element){return element.FieldName;}}
/// <summary>
/// Keys come from FieldLayoutName, so lookups by layout name depend on that property being set on
/// each element.
/// </summary>
[ConfigurationCollection(typeof(FieldLayoutElement),AddItemName="FieldLayout")]public class
FieldLayoutElementCollection:ConfigurationElementCollection<string,FieldLayoutElement>{public override ConfigurationElementCollectionType CollectionType=>ConfigurationElementCollectionType
.BasicMap;protected override string ElementName=>StringTable.ejy(2004209010);protected override string GetElementKey(FieldLayoutElement element){return element.FieldLayoutName;}}}
