namespace VirtualFileSystem
{
    /// <summary> Indicates that a file that a listener has registered an interest in has changed.
    /// </summary>
    public class FileChangeEvent
    {
        private readonly IFileObject file;
        
        /// <summary>
        /// Unlike VolumeOpenedEventArgs, a null file is accepted here and returned unchanged by
        /// File.
        /// </summary>
        public FileChangeEvent(IFileObject file)
        {
            this.file = file;
        }

        public virtual IFileObject File
        {
            get
            {
                return file;
            }
        }
    }
}
