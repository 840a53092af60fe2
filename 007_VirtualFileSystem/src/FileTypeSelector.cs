/*
 * Selects files of one exact FileType while still descending into every folder.
 */
namespace VirtualFileSystem
{
    /// <summary> A file selector that uses a file type.
    /// </summary>
    public class FileTypeSelector:IFileSelector
    {
        private readonly FileType type;
        
        public FileTypeSelector(FileType type)
        {
            this.type = type;
        }
        
        public virtual bool IncludeFile(IFileSelectInfo fileInfo)
        {
            // Reference comparison works because FileType values exist only as its static fields,
            // given its private constructor.
            return fileInfo.File.Type == type;
        }
        
        public virtual bool TraverseDescendents(IFileSelectInfo fileInfo)
        {
            return true;
        }
    }
}
