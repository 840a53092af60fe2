/*
 * Maps one named view element of the configuration to its name and to the layout child elements
 * nested directly inside it. It uses an explicit property collection, built by the static
 * constructor and returned from Properties.
 */
using System.Configuration;
using Fb2Library.Config;

public sealed class ViewConfigElement : ConfigurationElement
{
    /// <summary>
    /// IsRequired makes loading fail when ViewName is missing; IsKey lets a collection of views
    /// tell them apart by name.
    /// </summary>
    private static readonly ConfigurationProperty ViewNameProperty =
        new ConfigurationProperty("ViewName", typeof(string), null, ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);

    /// <summary>
    /// The empty name together with IsDefaultCollection lets layout entries sit directly inside the
    /// view element, with no wrapping element.
    /// </summary>
    private static readonly ConfigurationProperty LayoutsProperty =
        new ConfigurationProperty(string.Empty, typeof(LayoutElementCollection), null, ConfigurationPropertyOptions.IsDefaultCollection);

    private static readonly ConfigurationPropertyCollection ViewProperties;

    static ViewConfigElement()
    {
        var properties = new ConfigurationPropertyCollection();

        properties.Add(ViewNameProperty);
        properties.Add(LayoutsProperty);

        ViewProperties = properties;
    }

    [ConfigurationProperty("ViewName", DefaultValue = null)]
    public string ViewName
    {
        get { return ((string)(base[ViewNameProperty])); }
        set { this[ViewNameProperty] = value; }
    }

    [ConfigurationProperty("", DefaultValue = null)]
    public LayoutElementCollection Layouts
    {
        // There is no setter: the configuration system creates the collection when the element is
        // loaded.
        get { return ((LayoutElementCollection)(base[LayoutsProperty])); }
    }


    protected override ConfigurationPropertyCollection Properties
    {
        get { return ViewProperties; }
    }

}
