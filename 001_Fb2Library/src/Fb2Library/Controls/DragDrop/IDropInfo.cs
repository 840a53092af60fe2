namespace Fb2Library.Controls.DragDrop
{
    using System;
    using System.Collections;
    using System.Windows;

    /// <summary>
    /// Where a drag is about to be dropped, and what the drop target answers.
    /// </summary>
    public interface IDropInfo
    {
        object Data { get; }

        IDragInfo DragInfo { get; }

        /// <summary>
        /// The adorner type (a DropTargetAdorner) that marks the drop place.
        /// </summary>
        Type DropTargetAdorner { get; set; }

        DragDropEffects Effects { get; set; }

        /// <summary>
        /// The index in TargetCollection the items go in at.
        /// </summary>
        int InsertIndex { get; }

        IEnumerable TargetCollection { get; }

        object TargetItem { get; }

        UIElement VisualTarget { get; }

        UIElement VisualTargetItem { get; }
    }
}
