using System;
namespace VirtualFileSystem
{
    /// <summary> A file selector that wraps a  IFileFilter.
    /// 
    /// It performs depth traversal of the file system.
    /// </summary>
    public class FileFilterSelector:FileDepthSelector
    {
        private readonly IFileFilter fileFilter;

        // A default implementation to extend from that gives depth 1
        public FileFilterSelector():base(1, 1)
        {
        }
        
        public FileFilterSelector(IFileFilter fileFilter):this()
        {
            this.fileFilter = fileFilter;
        }

        public override bool IncludeFile(IFileSelectInfo fileInfo)
        {
            // The depth check runs first, so the filter is only asked about files at depth 1.
            if (!base.IncludeFile(fileInfo))
            {
                return false;
            }
            return Accept(fileInfo);
        }

        public virtual bool Accept(IFileSelectInfo fileInfo)
        {
            if (fileFilter != null)
            {
                return fileFilter.Accept(fileInfo);
            }
            // Thrown at selection time, not at construction, when neither a filter nor an override
            // of Accept is given.
            throw new ArgumentException("Configure a fileFilter or override Accept();");
        }
    }
}
