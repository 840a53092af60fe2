using System;
using System.Configuration;
using System.Windows;

/// <summary>
/// Saves a kind of control's layout (a grid's columns, a splitter's position) into its layout
/// element and applies it back; ControlBinding names the control and element types it serves.
/// </summary>
public interface ILayoutContolAdapter
{
	void SaveLayout(FrameworkElement control, ConfigurationElement layout);

	void ApplyLayout(FrameworkElement control, ConfigurationElement layout);

	ConfigurationElement ConvertLayout(ConfigurationElement layout);
}

/// <summary>
/// The ControlBinding metadata of a layout adapter: one control type and element type per binding.
/// </summary>
public interface ILayoutAdapterMetadata
{
	Type[] ControlType { get; }

	Type[] ElementType { get; }
}

/// <summary>
/// The metadata of an exported layout element: its name in the configuration and its type.
/// </summary>
public interface ILayoutElementMetadata
{
	string ElementName { get; }

	Type ElementType { get; }
}
