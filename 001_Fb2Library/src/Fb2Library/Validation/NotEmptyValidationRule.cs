/*
 * Rejects a binding value that is null or whose ToString() is empty, with a localized error text;
 * whitespace-only text still passes.
 */
namespace Fb2Library.Validation
{
  using System.Globalization;
  using System.Windows.Controls;

  public sealed class NotEmptyValidationRule : ValidationRule
  {
    #region Methods

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      if (value == null || string.IsNullOrEmpty(value.ToString()))
      {
        return new ValidationResult(false, Properties.Strings.NotEmptyValidationRule_ErrorText);
      }

      return ValidationResult.ValidResult;
    }

    #endregion
  }
}
