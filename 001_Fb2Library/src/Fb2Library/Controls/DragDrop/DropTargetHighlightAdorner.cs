/*
 * Frames the item under a drop with a rounded outline, using the item bounds its base class works
 * out from the drop info.
 */
namespace Fb2Library.Controls.DragDrop
{
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Frames the item the dragged items are dropped into.
    /// </summary>
    public class DropTargetHighlightAdorner : DropTargetAdorner
    {
        public DropTargetHighlightAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Rect bounds = TargetItemBounds;
            // Empty bounds, with no drop info or no item under the drop, draw nothing.
            if (!bounds.IsEmpty)
            {
                // No fill brush is given, so the item stays visible inside the outline.
                drawingContext.DrawRoundedRectangle(null, new Pen(SystemColors.HighlightBrush, 2), bounds, 2, 2);
            }
        }
    }
}
