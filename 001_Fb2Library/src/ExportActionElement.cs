/*
 * Maps one export-action element of the application configuration to typed properties. Each
 * attribute is defined once as a static ConfigurationProperty with its name, type and default. The
 * static constructor gathers these into one collection, which the Properties override hands to the
 * configuration system. Each public property reads and writes its value through the base indexer,
 * keyed by the same static object. UseShellExecute and Verb are plain fields instead, so the
 * configuration system neither loads nor saves them.
 */
using System.Configuration;

public sealed class ExportActionElement : ConfigurationElement
{
    /// <summary>
    /// IsKey marks Id as the attribute that tells this element apart from others inside a
    /// configuration element collection.
    /// </summary>
    private static readonly ConfigurationProperty IdProperty =
        new ConfigurationProperty("Id", typeof (string), null, ConfigurationPropertyOptions.IsKey);

    private static readonly ConfigurationProperty FormatProperty =
        new ConfigurationProperty("Format", typeof (string), "Fb2ExportService", ConfigurationPropertyOptions.None);

    private static readonly ConfigurationProperty IconProperty =
        new ConfigurationProperty("Icon", typeof (string), null);

    private static readonly ConfigurationProperty DescriptionProperty =
        new ConfigurationProperty("Description", typeof (string), null);

    private static readonly ConfigurationProperty ApplicationProperty =
        new ConfigurationProperty("Application", typeof (string), null);

    private static readonly ConfigurationProperty ParametersProperty =
        new ConfigurationProperty("Parameters", typeof (string), null);

    private static readonly ConfigurationProperty WorkingDirectoryProperty =
        new ConfigurationProperty("WorkingDirectory", typeof (string), null);

    private static readonly ConfigurationProperty DeleteOnExitProperty =
        new ConfigurationProperty("DeleteOnExit", typeof (bool), false);

    /// <summary>
    /// Unlike the other flags, IgnoreChanges defaults to true, so an element without the attribute
    /// reads as true.
    /// </summary>
    private static readonly ConfigurationProperty IgnoreChangesProperty =
        new ConfigurationProperty("IgnoreChanges", typeof (bool), true);

    private static readonly ConfigurationProperty HideProcessWindowProperty =
        new ConfigurationProperty("HideProcessWindow", typeof (bool), false);

    private static readonly ConfigurationProperty DontShowInContextMenuProperty =
        new ConfigurationProperty("DontShowInContextMenu", typeof (bool), false);

    private static readonly ConfigurationProperty NamingPatternProperty =
        new ConfigurationProperty("NamingPattern", typeof (string), "[*NL* - ]*BN*[ (*SN* - *SI*)][.*ID*]{ }{T}", ConfigurationPropertyOptions.None);

    /// <summary>
    /// Returned by Properties. A new static property must also be added to this collection in the
    /// static constructor, because the indexer looks properties up here.
    /// </summary>
    private static readonly ConfigurationPropertyCollection ScriptProperties;

    bool _useShellExecute;
    string _verb;

    /// <summary>
    /// Static field initializers run before this body, so every property object added below is
    /// already constructed.
    /// </summary>
    static ExportActionElement()
    {
        var properties = new ConfigurationPropertyCollection();

        properties.Add(IdProperty);
        properties.Add(FormatProperty);
        properties.Add(IconProperty);
        properties.Add(DescriptionProperty);
        properties.Add(ApplicationProperty);
        properties.Add(ParametersProperty);
        properties.Add(WorkingDirectoryProperty);
        properties.Add(DeleteOnExitProperty);
        properties.Add(IgnoreChangesProperty);
        properties.Add(HideProcessWindowProperty);
        properties.Add(DontShowInContextMenuProperty);
        properties.Add(NamingPatternProperty);

        ScriptProperties = properties;
    }

    /// <summary>
    /// The attribute repeats the name and default. Because Properties is overridden, the values
    /// that apply come from the static property objects rather than from these attributes.
    /// </summary>
    [ConfigurationProperty("Id", DefaultValue = null)]
    public string Id
    {
        // Returns null when the attribute is absent, since the property's default is null.
        get { return ((string) (base[IdProperty])); }
        set { this[IdProperty] = value; }
    }

    [ConfigurationProperty("Format", DefaultValue = "Fb2ExportService")]
    public string Format
    {
        get { return ((string) (base[FormatProperty])); }
        set { this[FormatProperty] = value; }
    }

    [ConfigurationProperty("Icon", DefaultValue = null)]
    public string Icon
    {
        get { return ((string) (base[IconProperty])); }
        set { this[IconProperty] = value; }
    }

    [ConfigurationProperty("Description", DefaultValue = null)]
    public string Description
    {
        get { return ((string) (base[DescriptionProperty])); }
        set { this[DescriptionProperty] = value; }
    }

    [ConfigurationProperty("Application", DefaultValue = null)]
    public string Application
    {
        get { return ((string) (base[ApplicationProperty])); }
        set { this[ApplicationProperty] = value; }
    }

    [ConfigurationProperty("Parameters", DefaultValue = null)]
    public string Parameters
    {
        get { return ((string) (base[ParametersProperty])); }
        set { this[ParametersProperty] = value; }
    }

    [ConfigurationProperty("WorkingDirectory", DefaultValue = null)]
    public string WorkingDirectory
    {
        get { return ((string) (base[WorkingDirectoryProperty])); }
        set { this[WorkingDirectoryProperty] = value; }
    }

    [ConfigurationProperty("DeleteOnExit", DefaultValue = false)]
    public bool DeleteOnExit
    {
        // The unboxing cast relies on the non-null default of false: a missing attribute yields
        // that default instead of null.
        get { return ((bool)(base[DeleteOnExitProperty])); }
        set { this[DeleteOnExitProperty] = value; }
    }

    [ConfigurationProperty("IgnoreChanges", DefaultValue = true)]
    public bool IgnoreChanges
    {
        get { return ((bool)(base[IgnoreChangesProperty])); }
        set { this[IgnoreChangesProperty] = value; }
    }

    [ConfigurationProperty("HideProcessWindow", DefaultValue = false)]
    public bool HideProcessWindow
    {
        get { return ((bool)(base[HideProcessWindowProperty])); }
        set { this[HideProcessWindowProperty] = value; }
    }

    [ConfigurationProperty("DontShowInContextMenu", DefaultValue = false)]
    public bool DontShowInContextMenu
    {
        get { return ((bool)(base[DontShowInContextMenuProperty])); }
        set { this[DontShowInContextMenuProperty] = value; }
    }

    [ConfigurationProperty("NamingPattern", DefaultValue = "[*NL* - ]*BN*[ (*SN* - *SI*)][.*ID*]{ }{T}")]
    public string NamingPattern
    {
        get { return ((string)(base[NamingPatternProperty])); }
        set { this[NamingPatternProperty] = value; }
    }

    protected override ConfigurationPropertyCollection Properties
    {
        get { return ScriptProperties; }
    }

    /// <summary>
    /// These two settings are not backed by a ConfigurationProperty, so values set here exist only
    /// in memory and start as false and null.
    /// </summary>
    internal bool UseShellExecute { get => _useShellExecute; set => _useShellExecute = value; }
    internal string Verb { get => _verb; set => _verb = value; }
}
