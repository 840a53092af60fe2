namespace VirtualFileSystem
{
    /// <summary> Where a name resolved against a file may point.
    /// </summary>
    public enum NameScope
    {
        /// <summary> The name must be an immediate child of the base file.</summary>
        Child,
        /// <summary> The name must be below the base file.</summary>
        Descendent,
        /// <summary> The name must be the base file or below it.</summary>
        DescendentOrSelf,
        /// <summary> The name may point anywhere in the file system.</summary>
        FileSystem
    }
}
