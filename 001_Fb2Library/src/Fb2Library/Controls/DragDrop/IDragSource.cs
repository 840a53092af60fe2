namespace Fb2Library.Controls.DragDrop
{
    /// <summary>
    /// A control or view model that items can be dragged from.
    /// </summary>
    public interface IDragSource
    {
        /// <summary>
        /// Fills the drag's Data and Effects.
        /// </summary>
        void StartDrag(IDragInfo dragInfo);

        bool CanStartDrag(IDragInfo dragInfo);

        void Dropped(IDropInfo dropInfo);

        void DragCancelled();
    }
}
