namespace VirtualFileSystem
{
    /// <summary> Selectors in common use.
    /// </summary>
    public static class Selectors
    {
        /// <summary> The base file only.</summary>
        public static readonly IFileSelector SelectSelf = new FileDepthSelector(0, 0);

        /// <summary> The direct children of the base file.</summary>
        public static readonly IFileSelector SelectChildren = new FileDepthSelector(1, 1);

        /// <summary> The base file and everything below it.</summary>
        public static readonly IFileSelector SelectAll = new AllFileSelector();
    }
}
