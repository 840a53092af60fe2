using System;
using System.Windows;
using System.Windows.Controls;

namespace Fb2Library.Controls
{
    /// <summary>
    /// WrapPanel whose last child, the search area, is stretched to fill the rest of its line.
    /// </summary>
    public class TokenizingPanel : WrapPanel
    {
        #region Private Methods

        private UIElement GetLastChild()
        {
            var collection = InternalChildren;
            int count = collection.Count;
            if (count > 0)
            {
                return collection[count - 1];
            }
            return null;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// When overridden in a derived class, positions child elements and determines
        /// a size for a <see cref="T:System.Windows.FrameworkElement"/> derived class.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object
        /// should use to arrange itself and its children.</param>
        /// <returns>
        /// The actual size that is used after the element is arranged in layout.
        /// </returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Vertical panels keep the plain WrapPanel layout; the last-child stretching applies
            // only horizontally.
            if (Orientation != Orientation.Horizontal)
            {
                return base.ArrangeOverride(finalSize);
            }

            int firstInLine = 0;
            double itemWidth = ItemWidth;
            double itemHeight = ItemHeight;
            double accumulatedHeight = 0;
            var currentLineSize = new Size();
            var panelSize = new Size(finalSize.Width, finalSize.Height);
            bool useItemWidth = !double.IsNaN(itemWidth);
            bool useItemHeight = !double.IsNaN(itemHeight);

            var children = InternalChildren;
            var lastChild = GetLastChild();
            var sz = new Size();

            for (int i = 0, count = children.Count; i < count; i++)
            {
                UIElement child = children[i];
                if (child != null)
                {
                    var childMeasure = new Size(useItemWidth ? itemWidth : child.DesiredSize.Width, useItemHeight ? itemHeight : child.DesiredSize.Height);
                    sz = new Size(childMeasure.Width, childMeasure.Height);
                    //special case
                    if (object.ReferenceEquals(child, lastChild))
                    {
                        // The last child takes the remaining line width, at least its own; e.g.
                        // 300 wide with 220 used gives a child wanting 50 a width of 80.
                        sz = new Size(Math.Max(panelSize.Width - currentLineSize.Width, sz.Width), sz.Height); // This will ensure autocomplete lives on its own line...
                    }


                    // Overflow closes the current line from firstInLine up to this child and
                    // starts a new one with it.
                    if (DoubleComparison.IsGreaterThan((currentLineSize.Width + sz.Width), panelSize.Width))
                    {
                        ArrangeLine(accumulatedHeight, currentLineSize.Height, firstInLine, i, useItemWidth, itemWidth, sz);
                        accumulatedHeight += currentLineSize.Height;
                        currentLineSize = sz;

                        // A child wider than the panel gets a line of its own; ++i moves past it
                        // so it is not arranged again.
                        if (DoubleComparison.IsGreaterThan(sz.Width, panelSize.Width))  // handle case that item is wider than panel
                        {
                            ArrangeLine(accumulatedHeight, sz.Height, i, ++i, useItemWidth, itemWidth, sz);
                            accumulatedHeight += sz.Height;
                            currentLineSize = new Size();
                        }
                        firstInLine = i;
                    }
                    else
                    {
                        currentLineSize.Width += sz.Width;
                        currentLineSize.Height = Math.Max(sz.Height, currentLineSize.Height);
                    }
                }
            }

            // Arranges the last open line, which always holds the final child unless it was placed
            // alone above.
            if (firstInLine < children.Count)// process remaining children
            {
                ArrangeLine(accumulatedHeight, currentLineSize.Height, firstInLine, children.Count, useItemWidth, itemWidth, sz);
            }

            return finalSize;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Positions child elements on the horizontal axis.
        /// </summary>
        /// <param name="height">The height.</param>
        /// <param name="lineHeight">Height of the line.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <param name="useItemWidth">if set to <c>true</c> [use item width].</param>
        /// <param name="itemWidth">Width of the item.</param>
        /// <param name="sz">The sz.</param>
        private void ArrangeLine(double height, double lineHeight, int start, int end, bool useItemWidth, double itemWidth, Size sz)
        {
            double offset = 0;
            bool isHorizontal = (Orientation == Orientation.Horizontal);
            UIElementCollection children = InternalChildren;
            UIElement lastChild = GetLastChild();

            for (int i = start; i < end; i++)
            {
                UIElement child = children[i];
                if (child != null)
                {
                    var childSize = new Size(child.DesiredSize.Width, child.DesiredSize.Height);
                    if (object.ReferenceEquals(child, lastChild))
                    {
                        childSize = sz;
                    }

                    // With ItemWidth set, every slot uses it, including the stretched last child.
                    double layoutSlotSize = useItemWidth ? itemWidth : childSize.Width;
                    // Argument order flips with orientation; here it is always horizontal, so x is
                    // offset and y the line's top.
                    child.Arrange(new Rect(isHorizontal ? offset : height, isHorizontal ? height : offset, isHorizontal ? layoutSlotSize : lineHeight, isHorizontal ? lineHeight : layoutSlotSize));
                    offset += layoutSlotSize;
                }
            }
        }

        #endregion
    }
}
