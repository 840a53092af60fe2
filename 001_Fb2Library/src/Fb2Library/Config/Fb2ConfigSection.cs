/*
 * Holds a configuration section of nine settings: seven boolean flags, an encoding name string and
 * a document id prefix string. A static constructor creates one ConfigurationProperty for each
 * setting and collects all nine into one shared collection, which the Properties override returns.
 * Each typed property reads and writes through the base indexer with its matching property object,
 * so defaults and types come from those static definitions.
 */
namespace Fb2Library.Config{using System.Configuration;public
sealed class Fb2ConfigSection:ConfigurationSection{private static readonly ConfigurationProperty fixMarkupErrorsProperty;private static readonly ConfigurationProperty checkDocumentDescriptionProperty;
private static readonly ConfigurationProperty checkDocumentBodyProperty;private static readonly ConfigurationProperty incVersionProperty;private static readonly ConfigurationProperty indentHeaderProperty;
private static readonly ConfigurationProperty indentBodyProperty;private static readonly ConfigurationProperty forceEncodingProperty;private static readonly ConfigurationProperty encodingProperty;
/// <summary>
/// Runs once before the type is first used. It assigns every property field before filling the
/// collection, because the collection holds these same objects and the typed accessors look values
/// up by them.
/// </summary>
private static readonly ConfigurationProperty documentIdPrefixProperty;private static readonly ConfigurationPropertyCollection properties;static Fb2ConfigSection(){
fixMarkupErrorsProperty=new ConfigurationProperty(StringTable.ejy(2004209205),typeof(bool),(object)false,ConfigurationPropertyOptions.None);
checkDocumentDescriptionProperty=new ConfigurationProperty(StringTable.ejy(2004209167),typeof(bool),(object)false,ConfigurationPropertyOptions.None);
checkDocumentBodyProperty=new ConfigurationProperty(StringTable.ejy(2004209262),typeof(bool),(object)false,ConfigurationPropertyOptions.None);
// Defaults differ among the flags. IncVersion and IndentHeader start true, while the other five
// booleans start false, so an empty section element reads those two as true.
incVersionProperty=new ConfigurationProperty(StringTable.ejy(2004209222),typeof(bool),(object)true,ConfigurationPropertyOptions.None);
indentHeaderProperty=new ConfigurationProperty(StringTable.ejy(2004209239),typeof(bool),(object)true,ConfigurationPropertyOptions.None);
indentBodyProperty=new ConfigurationProperty(StringTable.ejy(2004209314),typeof(bool),(object)false,ConfigurationPropertyOptions.None);
forceEncodingProperty=new ConfigurationProperty(StringTable.ejy(2004209331),typeof(bool),(object)false,ConfigurationPropertyOptions.None);
// Encoding and DocumentIdPrefix take their defaults from StringTable rather than from literals.
// Changing either default therefore means changing the StringTable argument here, not the
// attribute on the property.
encodingProperty=new ConfigurationProperty(StringTable.ejy(2004209295),typeof(string),(object)StringTable.ejy(2004209310),ConfigurationPropertyOptions.None);
documentIdPrefixProperty=new ConfigurationProperty(StringTable.ejy(2004209378),typeof(string),(object)StringTable.ejy(2004209405),ConfigurationPropertyOptions.None);
// All nine properties must be added here. One that is created above but left out of this
// collection is not among the Properties the section exposes.
ConfigurationPropertyCollection collection=new ConfigurationPropertyCollection();collection.Add(fixMarkupErrorsProperty);collection.Add(checkDocumentDescriptionProperty);
collection.Add(checkDocumentBodyProperty);collection.Add(incVersionProperty);collection.Add(indentHeaderProperty);collection.Add(indentBodyProperty);
collection.Add(forceEncodingProperty);collection.Add(encodingProperty);collection.Add(documentIdPrefixProperty);properties=collection;
}protected override ConfigurationPropertyCollection Properties=>properties;
/// <summary>
/// Getters use a direct cast, relying on the stored value having the type declared for that
/// property in the static constructor: bool for the flags, string for the last two.
/// </summary>
[ConfigurationProperty("FixMarkupErrors",DefaultValue=false)]public bool FixMarkupErrors{get=>(bool)this[fixMarkupErrorsProperty];set=>this[fixMarkupErrorsProperty]=value;}
[ConfigurationProperty("CheckDocumentDescription",DefaultValue=false)]public bool CheckDocumentDescription{get=>(bool)this[checkDocumentDescriptionProperty];set=>this[checkDocumentDescriptionProperty]=value;}
[ConfigurationProperty("CheckDocumentBody",DefaultValue=false)]public bool CheckDocumentBody{get=>(bool)this[checkDocumentBodyProperty];set=>this[checkDocumentBodyProperty]=value;}
[ConfigurationProperty("IncVersion",DefaultValue=true)]public bool IncVersion{get=>(bool)this[incVersionProperty];set=>this[incVersionProperty]=value;}
[ConfigurationProperty("IndentHeader",DefaultValue=true)]public bool IndentHeader{get=>(bool)this[indentHeaderProperty];set=>this[indentHeaderProperty]=value;}
[ConfigurationProperty("IndentBody",DefaultValue=false)]public bool IndentBody{get=>(bool)this[indentBodyProperty];set=>this[indentBodyProperty]=value;}
[ConfigurationProperty("ForceEncoding",DefaultValue=false)]public bool ForceEncoding{get=>(bool)this[forceEncodingProperty];set=>this[forceEncodingProperty]=value;}
/// <summary>
/// The encoding setting is held as a plain string. This class passes it through unchanged in both
/// directions.
/// </summary>
[ConfigurationProperty("Encoding",DefaultValue="utf-8")]public string Encoding{get=>(string)this[encodingProperty];set=>this[encodingProperty]=value;}
/// <summary>
/// Like every setter here, this one writes through the base indexer, so the assigned value is
/// stored on this section instance only.
/// </summary>
[ConfigurationProperty("DocumentIdPrefix",DefaultValue="fb2-")]public string DocumentIdPrefix{get=>(string)this[documentIdPrefixProperty];set=>this[documentIdPrefixProperty]=value;}}}
