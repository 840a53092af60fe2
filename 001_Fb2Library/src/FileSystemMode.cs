/// <summary>
/// Where a library keeps its book files, as its header's WorkMode says: in the database, as files
/// in the folder under the mount point, or in the archives of an indexed collection there.
/// </summary>
internal enum FileSystemMode : byte
{
    Database,
    Folder,
    Archive
}
