namespace Fb2Library.Controls.DragDrop
{
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;

    /// <summary>
    /// Marks the place of a drop on the target control.
    /// </summary>
    public abstract class DropTargetAdorner : Adorner
    {
        protected DropTargetAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        public IDropInfo DropInfo { get; set; }

        /// <summary>
        /// The bounds of the item under the drop, in the adorned control's coordinates; empty when there is none.
        /// </summary>
        protected Rect TargetItemBounds
        {
            get
            {
                UIElement item = DropInfo != null ? DropInfo.VisualTargetItem : null;
                if (item == null)
                {
                    return Rect.Empty;
                }
                return item.TransformToAncestor(AdornedElement).TransformBounds(new Rect(item.RenderSize));
            }
        }
    }
}
