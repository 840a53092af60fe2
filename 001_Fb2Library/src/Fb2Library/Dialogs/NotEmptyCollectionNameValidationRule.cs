/*
 * Rejects an empty collection name. The value is expected to be the BindingExpression, which WPF
 * passes to rules that run after the source has been updated. Whitespace-only names pass, and so
 * does any other value or bound item type.
 */
using System.Windows.Controls;
using System.Globalization;
using System.Windows.Data;

namespace Fb2Library.Dialogs
{
    public sealed class NotEmptyCollectionNameValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var bindingExpr = value as BindingExpression;
            if (bindingExpr != null)
            {
                // Only FilterHostBase items are checked; anything else is reported valid.
                var collectionInfo = bindingExpr.DataItem as FilterHostBase;
                if (collectionInfo != null)
                {
                    if (string.IsNullOrEmpty(collectionInfo.Name))
                        return new ValidationResult(false, "Collection name can't be empty.");
                }
            }
            return ValidationResult.ValidResult;
        }
    }
}
