namespace VirtualFileSystem
{
    /// <summary> A file selector that uses a min depth and a max depth.
    /// </summary>
    public class FileDepthSelector:IFileSelector
    {
        readonly int minDepth;
        readonly int maxDepth;
        
        public FileDepthSelector(int minDepth, int maxDepth)
        {
            this.minDepth = minDepth;
            this.maxDepth = maxDepth;
        }
        
        public virtual bool IncludeFile(IFileSelectInfo fileInfo)
        {
            int depth = fileInfo.Depth;
            // Both bounds are inclusive: with min 1 and max 1 only direct children match, not the
            // start file at depth 0.
            return minDepth <= depth && !(depth > maxDepth);
        }

        public virtual bool TraverseDescendents(IFileSelectInfo fileInfo)
        {
            // Stops descending at maxDepth, since nothing deeper could be included.
            return fileInfo.Depth < maxDepth;
        }
    }
}
