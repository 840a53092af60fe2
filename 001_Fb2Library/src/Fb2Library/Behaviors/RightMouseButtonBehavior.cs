/*
 * Makes a right click on a XamDataGrid cell activate that cell's record during the preview phase,
 * before the grid's own mouse handling. GetRecord hit-tests at the mouse position and walks up to
 * the enclosing CellValuePresenter to find the record.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using Infragistics.Windows.DataPresenter;

// ReSharper disable RedundantCaseLabel
// ReSharper disable once CheckNamespace
namespace Fb2Library.Behaviors {
  public sealed class RightMouseButtonBehavior : Behavior<XamDataGrid> {
    /// <summary>
    /// Visuals and 3D visuals are walked through the visual tree, and a Run through its Parent
    /// property, since text elements are not visuals. Any other type, or reaching the root, yields
    /// null.
    /// </summary>
    static T FindVisualParentOfType<T>(DependencyObject depObj) where T : DependencyObject {
      DependencyObject parent = null;

      if (depObj is Visual || depObj is System.Windows.Media.Media3D.Visual3D)
        parent = VisualTreeHelper.GetParent(depObj);
      else if (depObj is Run)
        parent = ((Run)depObj).Parent;

      if (parent == null)
        return null;

      var parentObject = parent as T;

      // Recurses upward until an ancestor of type T is found.
      return parentObject ?? FindVisualParentOfType<T>(parent);
    }

    static Record GetRecord(Object sender, MouseButtonEventArgs e) {
      var dataGridControl = (XamDataGrid)sender;
      var point = e.GetPosition(dataGridControl);
      var element = dataGridControl.InputHitTest(point) as DependencyObject;

      // The hit test gives null when the point is over no hit-testable element.
      if (element == null)
        return null;

      var cvp = element as CellValuePresenter ?? FindVisualParentOfType<CellValuePresenter>(element);
      return cvp != null ? cvp.Record : null;
    }


    protected override void OnAttached() {
      AssociatedObject.PreviewMouseRightButtonDown += OnPreviewMouseRightButtonDown;
    }

    void OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e) {
      var record = GetRecord(sender, e);

      if (record != null) {
        // An unselected record replaces the current selection; with no selection, the record is
        // only made active.
        if (!record.IsSelected && AssociatedObject.SelectedItems.Records.Count > 0) {
          AssociatedObject.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
          record.IsSelected = true;
        }

        AssociatedObject.ActiveRecord = record;
      }
    }
  }
}
