/*
 * Rejects a ConnectionSettings bound item whose ServerName is null or empty, using the localized
 * message from the Strings resources; other values pass.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Fb2Library.Data;
using Fb2Library.Properties;

namespace Fb2Library.Dialogs
{
  public sealed class NotEmptyServerNameValidationRule : ValidationRule
  {
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      // The data item is read from the binding expression, so a plain value or another item type
      // gives a valid result.
      var bindingExpression = value as BindingExpression;
      var connectionSettings = bindingExpression?.DataItem as ConnectionSettings;

      if (connectionSettings != null)
      {
        if (String.IsNullOrEmpty(connectionSettings.ServerName))
        {
          return new ValidationResult(false, Strings.NotEmptyServerNameValidationRule_ErrorText);
        }
      }

      return ValidationResult.ValidResult;
    }
  }
}
