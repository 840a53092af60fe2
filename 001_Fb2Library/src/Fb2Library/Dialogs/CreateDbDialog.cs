using System.Windows.Data;
using Fb2Library.ViewModels;

namespace Fb2Library.Dialogs
{
    /// <summary>
    /// The dialog that takes the options of a new library; OK accepts them once their fields' checks
    /// pass. The options object is the dialog's content, shown through its data template, and its
    /// data context, so the template's bindings join the dialog's BindingGroup.
    /// </summary>
    public class CreateDbDialog : TaskDialog
    {
        public CreateDbDialog()
        {
            BindingGroup = new BindingGroup();
            Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.OK, true));
            Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));
        }

        public CreateDbOptions Options
        {
            get { return (CreateDbOptions)Content; }
            set { Content = value; DataContext = value; }
        }
    }
}
