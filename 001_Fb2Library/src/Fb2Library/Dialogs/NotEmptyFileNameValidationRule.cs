/*
 * Rejects a CreateDbOptions bound item whose FileName is null or empty, with a fixed Russian
 * message; every other input is valid.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using Fb2Library.ViewModels;

namespace Fb2Library.Dialogs
{
  public sealed class NotEmptyFileNameValidationRule : ValidationRule
  {
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      // The rule checks the binding's data item, not the entered value, so a value that is not a
      // binding expression skips the check.
      var bindingExpression = value as System.Windows.Data.BindingExpression;
      var createDbOptions = bindingExpression?.DataItem as CreateDbOptions;

      if (createDbOptions != null)
      {
        if (String.IsNullOrEmpty(createDbOptions.FileName))
        {
          return new ValidationResult(false, "Путь к файлу не может быть пустым.");
        }
      }

      return ValidationResult.ValidResult;
    }
  }
}
