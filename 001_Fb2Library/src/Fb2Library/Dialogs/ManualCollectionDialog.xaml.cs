/*
 * Keeps the dialog open when OK is pressed while the dialog's binding group reports validation
 * errors.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace Fb2Library.Dialogs
{
    public sealed partial class ManualCollectionDialog
    {
        protected override void OnButtonClick(object sender, CancelEventArgs e)
        {
            var btn = sender as TaskDialogButtonData;
            if (btn != null && btn.Button == TaskDialogButtons.OK)
            {
                var bindingGroup = this.BindingGroup;
                if (bindingGroup != null)
                {
                    // Runs the group's rules without writing values. Only bindings that carry
                    // rules or data-error checks are then pushed to the source, and any resulting
                    // error also blocks OK.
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

                    // Cancelling the click keeps the dialog open. Other buttons, or a dialog
                    // without a binding group, never change e.Cancel.
                    e.Cancel = !isValid;
                }
            }
        }
    }
}
