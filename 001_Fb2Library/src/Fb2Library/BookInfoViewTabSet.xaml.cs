/*
 * An empty Fluent ribbon contextual tab group, exported under the "/BookInfoView.xaml" path.
 */
using Fluent;

namespace Fb2Library
{
    /// <summary>
    /// It adds no members, so all behavior comes from RibbonContextualTabGroup.
    /// </summary>
    [ExportContextualTabSet("/BookInfoView.xaml")]
    public class BookInfoViewTabSet : RibbonContextualTabGroup
    {
    }
}
