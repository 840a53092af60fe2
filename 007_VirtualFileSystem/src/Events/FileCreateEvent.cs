namespace VirtualFileSystem.Events
{
    /// <summary> Indicates that a file that a listener has registered an interest in has been
    /// created.
    /// 
    /// </summary>
    public class FileCreateEvent : AbstractFileChangeEvent
    {
        public FileCreateEvent(IFileObject file):base(file)
        {
        }
        
        public override void  Notify(IFileListener listener)
        {
            listener.FileCreated(this);
        }
    }
}
