using System;
using System.ComponentModel.Composition;

/// <summary>
/// Binds a control type to a layout element type.
/// </summary>
[MetadataAttribute]
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
public sealed class ControlBindingAttribute : Attribute
{
    private Type _controlType;
    private Type _elementType;

    public ControlBindingAttribute(Type controlType, Type elementType)
    {
        _controlType = controlType;
        _elementType = elementType;
    }

    /// <summary>
    /// Gets the type of the control.
    /// </summary>
    /// <value>The type of the control.</value>
    public Type ControlType
    {
        get { return _controlType; }
        private set { _controlType = value; }
    }

    /// <summary>
    /// Gets the type of the element.
    /// </summary>
    /// <value>The type of the element.</value>
    public Type ElementType
    {
        get { return _elementType; }
        private set { _elementType = value; }
    }
}
