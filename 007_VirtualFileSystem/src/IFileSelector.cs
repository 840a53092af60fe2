namespace VirtualFileSystem
{
    /// <summary> Picks which files a search returns and which folders it descends into.
    /// </summary>
    public interface IFileSelector
    {
        bool IncludeFile(IFileSelectInfo fileInfo);

        bool TraverseDescendents(IFileSelectInfo fileInfo);
    }
}
