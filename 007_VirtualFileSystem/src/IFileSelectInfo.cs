namespace VirtualFileSystem
{
    /// <summary> Information about a file that a selector is asked about.
    /// </summary>
    public interface IFileSelectInfo
    {
        IFileObject File { get; }

        /// <summary> The depth of File below the file the search started from, which has depth 0.</summary>
        int Depth { get; }
    }
}
