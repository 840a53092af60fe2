/*
 * Configuration element read from an "info-control-layout" entry with a required key attribute
 * "id" and an optional nested "legend-layout" grid layout. The static constructor defines both
 * properties once and shares them through the Properties override. Id and LegendLayout read and
 * write through those property objects. ElementKey is an alias for Id, so the element is keyed by
 * its id inside collections.
 */
using System;
using System.Configuration;
using Fb2Library.Config;

#region InfoControlLayoutElement

[LayoutElementExport("InfoControlLayout", typeof(InfoControlLayoutElement))]
public sealed class InfoControlLayoutElement : LayoutElement
{
    private static readonly ConfigurationProperty s_idProp;

    private static readonly ConfigurationProperty s_legendLayoutProp;

    private static readonly ConfigurationPropertyCollection s_properties;

    #region Static Constructor

    static InfoControlLayoutElement()
    {
        // Marked both required and key: a missing "id" is a configuration error, and the id
        // identifies the element among its siblings.
        s_idProp = new ConfigurationProperty("id", typeof (String), null,
                                             ConfigurationPropertyOptions.IsRequired | 
                                             ConfigurationPropertyOptions.IsKey);

        // Optional nested element with no default, so LegendLayout is null-typed by default unless
        // the configuration provides a "legend-layout" child.
        s_legendLayoutProp = new ConfigurationProperty("legend-layout", typeof (GridLayoutElement), null,
                                                   ConfigurationPropertyOptions.None);

        var properties = new ConfigurationPropertyCollection
                         {
                             s_idProp, s_legendLayoutProp
                         };

        s_properties = properties;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Returns the shared static collection, so every instance exposes exactly the two properties
    /// defined in the static constructor.
    /// </summary>
    protected override ConfigurationPropertyCollection Properties
    {
        get
        {
            return s_properties;
        }
    }

    #endregion

    #region Overrides

    public override String ElementName
    {
        get
        {
            return "info-control-layout";
        }
    }

    /// <summary>
    /// Get and set both go through Id, so assigning a key changes the "id" attribute itself.
    /// </summary>
    public override String ElementKey
    {
        get
        {
            return Id;
        }
        set
        {
            Id = value;
        }
    }

    #endregion

    #region Managed Properties

    /// <summary>
    /// Reads and writes the value stored under s_idProp, the "id" attribute.
    /// </summary>
    [ConfigurationProperty("Id", DefaultValue = null)]
    public String Id
    {
        get
        {
            return (String)this[s_idProp];
        }
        set
        {
            this[s_idProp] = value;
        }
    }

    [ConfigurationProperty("LegendLayout", DefaultValue = null)]
    public GridLayoutElement LegendLayout
    {
        get
        {
            // The cast returns the nested element stored under s_legendLayoutProp.
            return (GridLayoutElement)this[s_legendLayoutProp];
        }
        set
        {
            this[s_legendLayoutProp] = value;
        }
    }

    #endregion
}

#endregion
