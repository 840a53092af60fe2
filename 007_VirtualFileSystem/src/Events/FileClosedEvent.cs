namespace VirtualFileSystem.Events
{
    /// <summary> Indicates that a file that a listener has registered an interest in has been
    /// closed.
    /// 
    /// </summary>
    public class FileClosedEvent : AbstractFileChangeEvent
    {
        public FileClosedEvent(IFileObject file):base(file)
        {
        }
        
        public override void  Notify(IFileListener listener)
        {
            listener.FileClosed(this);
        }
    }
}
