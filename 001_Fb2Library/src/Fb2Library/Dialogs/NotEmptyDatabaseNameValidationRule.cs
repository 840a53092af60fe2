/*
 * Rejects an empty database name, reading Database from the ConnectionSettings behind the binding
 * and returning the localized error text. Whitespace-only names pass.
 */
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Fb2Library.Dialogs
{
	public sealed class NotEmptyDatabaseNameValidationRule : ValidationRule
	{
		/// <summary>
		/// Validates the specified value.
		/// </summary>
		/// <param name="value">The binding expression to validate.</param>
		/// <param name="cultureInfo">Culture-specific information.</param>
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			var bindingExpr = value as BindingExpression;
			if (bindingExpr != null)
			{
				// A raw value, rather than a BindingExpression, or a bound item of another type
				// skips the check and is reported valid.
				var connection = bindingExpr.DataItem as Data.ConnectionSettings;
				if (connection != null)
				{
					if (string.IsNullOrEmpty(connection.Database))
						return new ValidationResult(false, Properties.Strings.NotEmptyDatabaseNameValidationRule_ErrorText);
				}
			}
			return ValidationResult.ValidResult;
		}
	}
}
