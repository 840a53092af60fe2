namespace VirtualFileSystem.Provider
{
    public abstract class AbstractVfsComponent:VfsComponent
    {
        /// <summary>
        /// Both fields stay null until setContext and setLogger are called; nothing here checks for
        /// that.
        /// </summary>
        private VfsComponentContext context;
        private Log log;
        
        /// <summary>
        /// Only stores the logger; getLogger returns whatever was last set, including null.
        /// </summary>
        public void setLogger(Log log)
        {
            this.log = log;
        }
        
        /// <summary>
        /// Must be called before subclasses use getContext, which otherwise returns null.
        /// </summary>
        public void setContext(VfsComponentContext context)
        {
            this.context = context;
        }
        
        /// <summary>
        /// no-op implementation of initialize. This may be overriden by subclasses.
        /// </summary>
        public virtual void init()
        {
        }
        
        /// <summary>
        /// no-op implementation of close. Subclasses may override this method.
        /// </summary>
        public virtual void close()
        {
        }

        /// <summary>
        /// Retrieves the logger.
        /// </summary>
        protected internal Log getLogger()
        {
            return log;
        }
        
        protected internal VfsComponentContext getContext()
        {
            return context;
        }
    }
}
