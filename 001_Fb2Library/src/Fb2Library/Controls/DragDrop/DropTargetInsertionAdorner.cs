namespace Fb2Library.Controls.DragDrop
{
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Draws a line where the dragged items are inserted: above the item under the drop, or at the end.
    /// </summary>
    public class DropTargetInsertionAdorner : DropTargetAdorner
    {
        public DropTargetInsertionAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Rect bounds = TargetItemBounds;
            double y = bounds.IsEmpty ? AdornedElement.RenderSize.Height : bounds.Top;
            double width = AdornedElement.RenderSize.Width;
            drawingContext.DrawLine(new Pen(SystemColors.HighlightBrush, 2), new Point(0, y), new Point(width, y));
        }
    }
}
