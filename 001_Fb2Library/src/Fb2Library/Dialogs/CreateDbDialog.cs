using Fb2Library.ViewModels;

namespace Fb2Library.Dialogs
{
    /// <summary>
    /// The dialog that takes the options of a new library; OK accepts them. The options object is
    /// the dialog's content, shown through its data template.
    /// </summary>
    public class CreateDbDialog : TaskDialog
    {
        public CreateDbDialog()
        {
            Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.OK, true));
            Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));
        }

        public CreateDbOptions Options
        {
            get { return (CreateDbOptions)Content; }
            set { Content = value; }
        }
    }
}
