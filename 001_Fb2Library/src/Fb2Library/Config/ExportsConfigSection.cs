/*
 * Exposes an export configuration section with four settings: a service id string, a file naming
 * pattern string and two boolean flags. A static constructor builds one ConfigurationProperty for
 * each setting and registers all four in one shared collection, which the Properties override
 * returns. Each typed property reads and writes through the base indexer using those same property
 * objects.
 */
namespace Fb2Library.Config{using System.Configuration;
public sealed class ExportsConfigSection:ConfigurationSection{public const string SectionName="ExportsConfig";private static readonly ConfigurationProperty serviceIdProperty;private static readonly ConfigurationProperty namingPatternProperty;
private static readonly ConfigurationProperty appendFilePathProperty;private static readonly ConfigurationProperty alwaysExportBookMetadataProperty;
/// <summary>
/// The collection is built once for the type, so every instance shares the same property
/// definitions. Because Properties returns this collection, the defaults that reads fall back to
/// are the constructor arguments given here.
/// </summary>
private static readonly ConfigurationPropertyCollection properties;static ExportsConfigSection(){
serviceIdProperty=new ConfigurationProperty(StringTable.ejy(2004209525),typeof(string),(object)StringTable.ejy(2004209477),ConfigurationPropertyOptions.None);
namingPatternProperty=new ConfigurationProperty(StringTable.ejy(2004209574),typeof(string),(object)StringTable.ejy(2004209586),ConfigurationPropertyOptions.None);
// Both boolean settings default to false, so an element that omits these attributes reads them as
// false.
appendFilePathProperty=new ConfigurationProperty(StringTable.ejy(2004209657),typeof(bool),(object)false,ConfigurationPropertyOptions.None);
alwaysExportBookMetadataProperty=new ConfigurationProperty(StringTable.ejy(2004209618),typeof(bool),(object)false,ConfigurationPropertyOptions.None);
// A property created above but not added to this collection is not part of the Properties that the
// section exposes.
ConfigurationPropertyCollection collection=new ConfigurationPropertyCollection();collection.Add(serviceIdProperty);collection.Add(namingPatternProperty);
collection.Add(appendFilePathProperty);collection.Add(alwaysExportBookMetadataProperty);properties=collection;}protected override ConfigurationPropertyCollection
Properties=>properties;
/// <summary>
/// Each getter uses a direct cast, which relies on the stored value having the type declared for
/// that property in the static constructor.
/// </summary>
[ConfigurationProperty("ServiceId",DefaultValue="ZippedFb2ExportService")]public string ServiceId{get=>(string)this[serviceIdProperty];set=>this[serviceIdProperty]=value;}
[ConfigurationProperty("NamingPattern",DefaultValue="*NL*[ *NF*][ *NM*][ *NN*]\\[*NL* - ]*BN*[ (*SN* - *SI*)][.*ID*]{ }{T}")]public string NamingPattern{get=>(string)this[namingPatternProperty];set=>this[namingPatternProperty]=value;}
[ConfigurationProperty("AppendFilePath",DefaultValue=false)]public bool AppendFilePath{get=>(bool)this[appendFilePathProperty];set=>this[appendFilePathProperty]=value;}
[ConfigurationProperty("AlwaysExportBookMetadata",DefaultValue=false)]public bool AlwaysExportBookMetadata{get=>(bool)this[alwaysExportBookMetadataProperty];set=>this[alwaysExportBookMetadataProperty]=value;}}}
