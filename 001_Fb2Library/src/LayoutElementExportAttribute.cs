using System;
using System.ComponentModel;
using System.ComponentModel.Composition;

/// <summary>
/// Exports the decorated class under the LayoutElement contract, so MEF can find it along with its
/// name and type metadata.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
[MetadataAttribute]
public sealed class LayoutElementExportAttribute : ExportAttribute
{
    private readonly string _elementName;
    private readonly Type _elementType;

    /// <summary>
    /// Initializes a new instance of the <see cref="LayoutElementExportAttribute"/> class.
    /// </summary>
    /// <param name="elementName">Name of the element.</param>
    /// <param name="elementType">Type of the element.</param>
    public LayoutElementExportAttribute([Localizable(false)]string elementName, Type elementType)
        : base(typeof (Fb2Library.Config.LayoutElement))
    {
        _elementName = elementName;
        _elementType = elementType;
    }

    /// <summary>
    /// Gets the name of the element.
    /// </summary>
    /// <value>The name of the element.</value>
    public string ElementName
    {
        get { return _elementName; }
    }

    /// <summary>
    /// Gets the type of the element.
    /// </summary>
    /// <value>The type of the element.</value>
    public Type ElementType
    {
        get { return _elementType; }
    }
}
