/*
 * A WPF validation rule that fails when the bound SqlServerConnectionSettingsViewModel has a null
 * or empty Database. It reads the model from the binding expression, not from the value passed in.
 */
namespace Fb2Library.SqlServer.ConnectionProvider {
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Windows.Controls;
    using System.Windows.Data;

    public class NotEmptyDatabaseNameValidationRule : ValidationRule {
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Reviewed. Suppression is OK here.")]
        public override ValidationResult Validate(object value, CultureInfo cultureInfo) {
            // WPF passes a BindingExpression only for the UpdatedValue and CommittedValue steps;
            // any other value, or any other data item, passes.
            BindingExpression bindingExpression = value as BindingExpression;
            if (bindingExpression != null) {
                SqlServerConnectionSettingsViewModel model = bindingExpression.DataItem as SqlServerConnectionSettingsViewModel;
                // Whitespace-only names pass, since only null and empty strings are rejected.
                if (model != null && string.IsNullOrEmpty(model.Database)) {
                    return new ValidationResult(false, "The database name cannot be blank. Please enter a database name to connect to.");
                }
            }

            return ValidationResult.ValidResult;
        }
    }
}
