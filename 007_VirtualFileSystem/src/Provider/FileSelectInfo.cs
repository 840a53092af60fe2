namespace VirtualFileSystem.Provider
{
    /// <summary> The file and depth a selector is asked about during a search.
    /// </summary>
    internal sealed class FileSelectInfo : IFileSelectInfo
    {
        public IFileObject File { get; set; }

        public int Depth { get; set; }
    }
}
