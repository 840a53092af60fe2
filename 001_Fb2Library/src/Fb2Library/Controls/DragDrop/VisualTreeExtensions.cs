namespace Fb2Library.Controls.DragDrop
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Extension methods for any <see cref="DependencyObject"/> (e.g., any UIElement) to make traversing the visual tree
    /// cleaner and more concise.
    /// </summary>
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// Gets an IEnumerable of all descendents of an element of the given type.
        /// </summary>
        /// <typeparam name="T">The type of descendents to return</typeparam>
        /// <param name="element">The element to enumerate</param>
        /// <returns>An IEnumerable</returns>
        public static IEnumerable<T> GetVisualDescendents<T>(this DependencyObject element)
            where T : DependencyObject
        {
            // Depth-first and pre-order: each match is yielded before its own descendants. The
            // element itself is never included. Nesting is recursive, so very deep trees create
            // one iterator per level.
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T)
                {
                    yield return (T)child;
                }

                foreach (T item in child.GetVisualDescendents<T>())
                {
                    yield return item;
                }
            }
        }
    }
}
