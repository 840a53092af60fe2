namespace Fb2Library
{
  using System.Windows;
  using System.Windows.Automation.Peers;
  using System.Windows.Input;

  public sealed class TreeListViewItem : System.Windows.Controls.TreeViewItem
  {
    /// <summary>
    /// -1 means the depth has not been worked out yet; it is computed once on first read and
    /// cached.
    /// </summary>
    private int _level = -1;

    public TreeListViewItem()
    {
    }

    public int Level
    {
      get
      {
        if (_level == -1)
        {
          TreeListViewItem itemParent = System.Windows.Controls.ItemsControl.ItemsControlFromItemContainer((DependencyObject)this) as TreeListViewItem;
          // Depth counts container hops up to the nearest parent that is not a TreeListViewItem: a
          // root item is 0, its child 1, a grandchild 2.
          _level = itemParent != null ? itemParent.Level + 1 : 0;
        }
        return _level;
      }
    }

    /// <summary>
    /// Child containers must be the same type so that Level and the mouse handling apply at every
    /// depth.
    /// </summary>
    protected override DependencyObject GetContainerForItemOverride()
    {
      return (DependencyObject)new TreeListViewItem();
    }

    protected override bool IsItemItsOwnContainerOverride(object item)
    {
      return item is TreeListViewItem;
    }

    /// <summary>
    /// Left-button-down is swallowed without calling the base, so pressing does not select;
    /// selection is done on button-up instead.
    /// </summary>
    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
    }

    private void RaiseEvent(MouseButtonEventArgs e)
    {
      bool wasFocused = this.IsFocused;

      if (this.Focus())
      {
        // Focus alone is not enough for the TreeViewItem to start raising the CurrentItem / SelectedItem
        // logic. There is already a property which points to the correct item (with all the values filled out)
        // but the event raising only occurs if IsSelected itself is changed.
        if (wasFocused && !this.IsSelected)
        {
          this.IsSelected = true;
        }

        e.Handled = true;
      }
    }

    protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
    {
      // The base runs first, and selection only follows when nothing in it marked the event
      // handled.
      base.OnMouseRightButtonDown(e);

      if (!e.Handled && this.IsEnabled)
      {
        RaiseEvent(e);
      }
    }

    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
    {
      base.OnMouseLeftButtonUp(e);

      if (!e.Handled && this.IsEnabled)
      {
        RaiseEvent(e);
      }
    }
  }
}
