namespace Fb2Library.Controls.DragDrop
{
    using System.Collections;
    using System.Windows;

    /// <summary>
    /// What is being dragged and where it comes from.
    /// </summary>
    public interface IDragInfo
    {
        object Data { get; set; }

        DragDropEffects Effects { get; set; }

        /// <summary>
        /// The item the drag started on.
        /// </summary>
        object SourceItem { get; }

        /// <summary>
        /// The items dragged: the selected items of the source.
        /// </summary>
        IEnumerable SourceItems { get; }

        IEnumerable SourceCollection { get; }

        UIElement VisualSource { get; }

        UIElement VisualSourceItem { get; }
    }
}
