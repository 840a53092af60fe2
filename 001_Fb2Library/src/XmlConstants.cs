using System.ComponentModel;

/// <summary>
/// Element and attribute names of the file system import log. The root element is the name the
/// strategy is exported under, so an opened log finds its strategy.
/// </summary>
[Localizable(false)]
internal static class XmlConstants
{
    public const string ElementImportSourceCollection = "FileSystemState";
    public const string ElementImportSource = "ImportSource";
    public const string ElementIncludeSubdirs = "IncludeSubdirs";
    public const string AttributeId = "id";
    public const string ElementOriginalFilename = "OriginalFilename";
    public const string ElementSourceId = "SourceId";
    public const string ElementOverrideMetadata = "OverrideMetadata";
}
