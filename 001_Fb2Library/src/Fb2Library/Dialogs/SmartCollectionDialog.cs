using System.ComponentModel;
using System.Windows.Data;

namespace Fb2Library.Dialogs
{
    /// <summary>
    /// The dialog of a smart collection: its name, limit and filter, edited on the
    /// FilterControlAdapter the dialog holds as its data context.
    /// </summary>
    public sealed partial class SmartCollectionDialog : TaskDialog
    {
        public SmartCollectionDialog()
        {
            InitializeComponent();
            DataContext = new FilterControlAdapter();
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
                var bindingGroup = this.BindingGroup;
                if (bindingGroup != null)
                {
                    bool isValid = bindingGroup.ValidateWithoutUpdate();
                    foreach (BindingExpression bindingExpression in bindingGroup.BindingExpressions)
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
}
