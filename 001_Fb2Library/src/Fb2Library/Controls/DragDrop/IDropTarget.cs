namespace Fb2Library.Controls.DragDrop
{
    /// <summary>
    /// A control or view model that dragged items can be dropped on.
    /// </summary>
    public interface IDropTarget
    {
        /// <summary>
        /// Sets the drop's Effects and DropTargetAdorner while the drag passes over the target.
        /// </summary>
        void DragOver(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);
    }
}
