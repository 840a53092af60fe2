namespace VirtualFileSystem.Events
{
    /// <summary> Indicates that a file that a listener has registered an interest in has been
    /// deleted.
    /// 
    /// </summary>
    public class FileDeleteEvent : AbstractFileChangeEvent
    {
        public FileDeleteEvent(IFileObject file):base(file)
        {
        }
        
        public override void  Notify(IFileListener listener)
        {
            listener.FileDeleted(this);
        }
    }
}
