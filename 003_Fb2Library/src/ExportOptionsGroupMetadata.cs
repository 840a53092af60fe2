/*
 * Empty marker classes exist only to carry an ExportOptionsGroup header and position for each
 * options group, which OptionGroupMetadataView later reads back as GroupName and GroupPosition.
 */
using Fb2Library.Properties;

namespace Fb2Library
{
    /// <summary>
    /// With ResourceType set, the header is a key looked up in Messages; groups without it, such as
    /// Network, show their header text as written.
    /// </summary>
    [ExportOptionsGroup("GeneralOptionsGroup_GroupHeader", -1, ResourceType = typeof(Messages))]
    public class GeneralOptionsGroup
    {
    }

    [ExportOptionsGroup("ImportExportOptionsGroup_GroupHeader", 0, ResourceType = typeof(Messages))]
    public class ImportExportOptionsGroup
    {
    }

    [ExportOptionsGroup("Network", 1)]
    public class NetworkOptionsGroup
    {
    }

    [ExportOptionsGroup("Add-Ins", 2)]
    public class AddinsOptionsGroup
    {
    }

    [ExportOptionsGroup("Database", 3)]
    public class DatabaseOptionsGroup
    {
    }


    /// <summary>
    /// int.MaxValue gives this group a higher position than every other group here.
    /// </summary>
    [ExportOptionsGroup("MiscOptionsGroup_GroupHeader", int.MaxValue, ResourceType = typeof(Messages))]
    public class MiscOptionsGroup
    {
    }
}
