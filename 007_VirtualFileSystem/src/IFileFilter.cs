namespace VirtualFileSystem
{
    /// <summary> A filter that FileFilterSelector asks about each file.
    /// </summary>
    public interface IFileFilter
    {
        bool Accept(IFileSelectInfo fileInfo);
    }
}
