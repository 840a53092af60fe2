namespace VirtualFileSystem.Provider.Local
{
    /// <summary> The local files under one root.
    /// </summary>
    public class LocalFileSystem : AbstractFileSystem
    {
        public LocalFileSystem(IFileName rootName)
            : base(rootName, null)
        {
        }

        protected override IFileObject createFile(IFileName name)
        {
            return new LocalFile(this, (LocalFileName) name);
        }
    }
}
