namespace VirtualFileSystem
{
    /// <summary> The logger a component is given; the manager hands on the one it was given, if any.
    /// </summary>
    public interface Log
    {
    }
}
