using Fb2Library.Properties;

/// <summary>
/// Messages of the file stores, from the program's Resources.
/// </summary>
internal static class SR
{
    internal static string Storage_UnsetRoot
    {
        get { return Resources.ResourceManager.GetString("Storage_UnsetRoot"); }
    }

    internal static string Storage_MissedMimeType
    {
        get { return Resources.ResourceManager.GetString("Storage_MissedMimeType"); }
    }

    internal static string Storage_BadDataInDB
    {
        get { return Resources.ResourceManager.GetString("Storage_BadDataInDB"); }
    }
}
