/*
 * Defines a configuration element for one database entry: a required key Id, optional file name,
 * collection id, update URI and version strings, and a nested MountPoint path element. The
 * property descriptors are built once in the static constructor and returned through Properties.
 * Every typed accessor reads and writes the base indexer with those same descriptors. The
 * IDatabaseSettingsElement view flattens MountPoint to its path string.
 */
using System;
using System.Configuration;
using Fb2Library.Config;

public sealed class DatabaseConfigElement : ConfigurationElement, IDatabaseSettingsElement {
  private static readonly ConfigurationProperty idProperty;
  private static readonly ConfigurationProperty fileNameProperty;
  private static readonly ConfigurationProperty mountPointProperty;
  private static readonly ConfigurationPropertyCollection properties;
  private static readonly ConfigurationProperty collectionIdProperty;
  private static readonly ConfigurationProperty updateUriProperty;
  private static readonly ConfigurationProperty versionProperty;

  #region Construction

  /// <summary>
  /// Id is IsRequired and IsKey, so loading fails when it is absent, and it identifies the element
  /// inside a keyed collection.
  /// </summary>
  static DatabaseConfigElement() {
    idProperty = new ConfigurationProperty("Id", typeof(string), null, ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);
    fileNameProperty = new ConfigurationProperty("FileName", typeof(string), null, ConfigurationPropertyOptions.None);
    mountPointProperty = new ConfigurationProperty("MountPoint", typeof(PathConfigurationElement), null, ConfigurationPropertyOptions.None);
    collectionIdProperty = new ConfigurationProperty("CollectionId", typeof(string), null, ConfigurationPropertyOptions.None);
    updateUriProperty = new ConfigurationProperty("UpdateUri", typeof(string), null, ConfigurationPropertyOptions.None);
    versionProperty = new ConfigurationProperty("Version", typeof(string), null, ConfigurationPropertyOptions.None);

    var settingsProperties = new ConfigurationPropertyCollection() { 
      idProperty,
      fileNameProperty,
      mountPointProperty,
      collectionIdProperty,
      updateUriProperty,
      versionProperty
    };
    properties = settingsProperties;
  }

  #endregion

  /// <summary>
  /// Overriding Properties makes this static collection the element's whole schema, in place of one
  /// built by reflection from the attributes.
  /// </summary>
  protected override ConfigurationPropertyCollection Properties { get { return properties; } }

  [ConfigurationProperty("Id", DefaultValue = null)]
  public string Id {
    get { return (string)base[idProperty]; }
    set { base[idProperty] = value; }
  }

  [ConfigurationProperty("FileName", DefaultValue = null)]
  public string FileName {
    get { return (string)base[fileNameProperty]; }
    set { base[fileNameProperty] = value; }
  }

  [ConfigurationProperty("MountPoint", DefaultValue = null)]
  public PathConfigurationElement MountPoint {
    get { return (PathConfigurationElement)base[mountPointProperty]; }
    set { base[mountPointProperty] = value; }
  }

  /// <summary>
  /// This explicit implementation exposes only the nested element's Path; both accessors read or
  /// write that Path on the nested element.
  /// </summary>
  string IDatabaseSettingsElement.MountPoint {
    get { return ((PathConfigurationElement)base[mountPointProperty]).Path; }
    set { ((PathConfigurationElement)base[mountPointProperty]).Path = value; }
  }

  [ConfigurationProperty("CollectionId", DefaultValue = null)]
  public string CollectionId {
    get { return (string)base[collectionIdProperty]; }
    set { base[collectionIdProperty] = value; }
  }

  [ConfigurationProperty("UpdateUri", DefaultValue = null)]
  public string UpdateUri {
    get { return (string)base[updateUriProperty]; }
    set { base[updateUriProperty] = value; }
  }

  [ConfigurationProperty("Version", DefaultValue = null)]
  public string Version {
    get { return (string)base[versionProperty]; }
    set { base[versionProperty] = value; }
  }

  /// <summary>
  /// Returning true marks password, user and provider as handled, so these attributes are accepted
  /// in the file and their values are dropped. Any other unknown attribute goes to the base method,
  /// which by default rejects it with a configuration error.
  /// </summary>
  protected override bool OnDeserializeUnrecognizedAttribute(string name, string value) {
    switch (name) {
      case "password":
      case "user":
      case "provider":
        return true;
    }
    return base.OnDeserializeUnrecognizedAttribute(name, value);
  }
}
