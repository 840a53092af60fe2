/*
 * Checks that the options view model behind a WPF binding has a backup file name. The rule expects
 * the BindingExpression itself as its value, reads the binding's data item, and fails with a
 * localized message only when FileName is null or empty.
 */
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Fb2Library.DatabaseTools.Models;
using Fb2Library.DatabaseTools.Properties;

namespace Fb2Library.DatabaseTools.Validation
{
    /// <summary>
    /// Validation for backup file name nonempty value
    /// </summary>
    public class NotEmptyBackupFileNameValidationRule : ValidationRule
    {
        /// <summary>
        /// Validation rule
        /// </summary>
        /// <param name="value">BindingExpression</param>
        /// <param name="cultureInfo">Culture info</param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var be = value as BindingExpression;
            
            if (be != null)
            {
                // A data item of any other type is not checked.
                var ovm = be.DataItem as AbstractOptionsViewModel;
                
                if (ovm != null)
                {
                    if (string.IsNullOrEmpty(ovm.FileName))
                        return new ValidationResult(false, Strings.NotEmptyBackupFileNameValidationRule_ErrorText);
                }               
            }
            
            // Also reached when value is not a BindingExpression, so such input passes.
            return ValidationResult.ValidResult;
        }
    }
}
