namespace VirtualFileSystem.Events
{
    /// <summary> Indicates that a file that a listener has registered an interest in has been
    /// changed.
    /// 
    /// </summary>
    public class FileChangedEvent : AbstractFileChangeEvent
    {
        public FileChangedEvent(IFileObject file):base(file)
        {
        }
        
        public override void  Notify(IFileListener listener)
        {
            listener.FileChanged(this);
        }
    }
}
