namespace Fb2Library
{
  /// <summary>
  /// Interaction logic for UserFeedbackDialog.xaml
  /// </summary>
  public partial class UserFeedbackDialog : Fb2Library.Dialogs.TaskDialog
  {
  }
}
