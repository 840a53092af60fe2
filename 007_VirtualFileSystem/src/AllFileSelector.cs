/*
 * Selector that includes every file and descends into every folder, so a search with it visits the
 * whole tree.
 */
namespace VirtualFileSystem
{
    public class AllFileSelector:IFileSelector
    {
        public virtual bool  IncludeFile(IFileSelectInfo fileInfo)
        {
            return true;
        }
        
        public virtual bool  TraverseDescendents(IFileSelectInfo fileInfo)
        {
            return true;
        }
    }
}
