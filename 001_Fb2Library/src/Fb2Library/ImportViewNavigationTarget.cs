/*
 * Navigation target for the import view that also records whether the filter editor is shown,
 * raising PropertyChanged so a bound tab set can follow it.
 */
namespace Fb2Library
{
  using System.Xml.Serialization;
  using Fb2Library.Commands;

  public class ImportViewNavigationTarget : NavigationTarget
  {
    private bool isFilterEditorVisible;

    public ImportViewNavigationTarget()
    {
    }

    public ImportViewNavigationTarget(System.Uri uri)
      : base(uri)
    {
    }

    public bool IsFilterEditorVisible
    {
      get
      {
        return isFilterEditorVisible;
      }

      set
      {
        // Equal values raise no notification.
        if (isFilterEditorVisible != value)
        {
          isFilterEditorVisible = value;
          NotifyPropertyChanged("IsFilterEditorVisible");
        }
      }
    }
  }
}
