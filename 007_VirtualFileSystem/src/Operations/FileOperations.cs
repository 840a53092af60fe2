namespace VirtualFileSystem.Operations
{
    /// <summary> The extra operations a provider offers on a file; no provider here offers any.
    /// </summary>
    public interface FileOperations
    {
    }
}
