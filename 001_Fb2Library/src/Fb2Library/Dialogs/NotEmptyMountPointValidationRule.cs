/*
 * Rejects a CreateDbOptions bound item whose mount point is switched on but null or empty; if the
 * mount point is off, or the item is of another type, validation passes.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using Fb2Library.ViewModels;

namespace Fb2Library.Dialogs
{
  public sealed class NotEmptyMountPointValidationRule : ValidationRule
  {
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      var bindingExpression = value as System.Windows.Data.BindingExpression;
      var createDbOptions = bindingExpression?.DataItem as CreateDbOptions;

      if (createDbOptions != null)
      {
        // An empty MountPoint is allowed while IsMountPointEnabled is false.
        if (createDbOptions.IsMountPointEnabled && String.IsNullOrEmpty(createDbOptions.MountPoint))
        {
          return new ValidationResult(false, "Точка монтирования не может быть пустой.");
        }
      }

      return ValidationResult.ValidResult;
    }
  }
}
