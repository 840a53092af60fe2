namespace VirtualFileSystem.Events
{
    /// <summary> Common behavior for file change events.
    /// 
    /// </summary>
    public abstract class AbstractFileChangeEvent:FileChangeEvent
    {
        /// <summary>  Notifies the listener that this event has occured.</summary>
        public abstract void Notify(IFileListener listener);
        
        public AbstractFileChangeEvent(IFileObject file):base(file)
        {
        }
    }
}
