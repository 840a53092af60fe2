/*
 * Accepts null, non-string and empty binding values; any other string must parse as a DevExpress
 * filter criteria.
 */
namespace Fb2Library.Validation
{
  using System.Globalization;
  using System.Windows.Controls;
  using DevExpress.Data.Filtering;
  using DevExpress.Data.Filtering.Exceptions;

  public sealed class CriteriaValidationRule : ValidationRule
  {
    #region Methods

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      string filter = value as string;
      if (!string.IsNullOrEmpty(filter))
      {
        try
        {
          // The parsed result is discarded; only a parse failure matters, and its message becomes
          // the error text.
          CriteriaOperator.Parse(filter);
        }
        catch (CriteriaParserException e)
        {
          return new ValidationResult(false, e.Message);
        }
      }

      return ValidationResult.ValidResult;
    }

    #endregion
  }
}
