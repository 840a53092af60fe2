using System.ComponentModel;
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

        /// <summary>
        /// For OK only, the rules are checked without updating the source. Bindings with rules or
        /// data-error checks are then pushed to the source so that source-side checks run too. Any
        /// error cancels the click and keeps the dialog open.
        /// </summary>
        protected override void OnButtonClick(object sender, CancelEventArgs e)
        {
            var btn = sender as TaskDialogButtonData;
            if (btn != null && btn.Button == TaskDialogButtons.OK)
            {
                bool isValid = BindingGroup.ValidateWithoutUpdate();
                foreach (BindingExpression bindingExpression in BindingGroup.BindingExpressions)
                {
                    var binding = bindingExpression.ParentBinding;
                    if (binding.ValidationRules.Count > 0 || binding.ValidatesOnDataErrors)
                    {
                        bindingExpression.UpdateSource();
                    }
                    if (bindingExpression.HasError) isValid = false;
                }

                e.Cancel = !isValid;
            }
        }
    }
}
