namespace Fb2Library.Options
{
  using System;
  using System.Globalization;
  using System.Linq;
  using System.Windows.Controls;
  using System.Windows.Data;
  using Fb2Library.Config;
  using Fb2Library.Properties;

  /// <summary>
  ///     Represents validation rule for <see cref="UserMenuEntryElement" />.
  /// </summary>
  public sealed class UserMenuEntryValidationRule : ValidationRule
  {
    #region Public Properties

    /// <summary>
    ///     Gets or sets validation rule type.
    /// </summary>
    /// <value>The validation rule type.</value>
    public UserMenuEntryValidationRuleType RuleType { get; set; }
    #endregion

    #region Public Members

    /// <summary>
    ///     When overridden in a derived class, performs validation checks on a value.
    /// </summary>
    /// <param name="value">The value from the binding target to check.</param>
    /// <param name="cultureInfo">The culture to use in this rule.</param>
    /// <returns>
    ///     A <see cref="T:System.Windows.Controls.ValidationResult" /> object.
    /// </returns>
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      // The rule sees a BindingExpression only at validation steps that pass one, such as
      // UpdatedValue or CommittedValue. At other steps, or for a data item that is not a
      // UserMenuEntryElementWrapper, it always returns valid.
      var expression = value as BindingExpression;
      if (expression != null)
      {
        var entry = expression.DataItem as UserMenuEntryElementWrapper;
        if (entry != null)
        {
          // Rule types other than Description and Application always pass.
          switch (RuleType)
          {
            case UserMenuEntryValidationRuleType.Description:
              // IsNullOrEmpty lets a whitespace-only value through as present.
              if (String.IsNullOrEmpty(entry.DescriptionValue))
              {
                return new ValidationResult(false, Strings.UserMenuEntryEditor_DescriptionPropertyMissingError);
              }
              break;
            case UserMenuEntryValidationRuleType.Application:
              if (String.IsNullOrEmpty(entry.ApplicationValue))
              {
                return new ValidationResult(false, Strings.UserMenuEntryEditor_ApplicationPropertyMissingError);
              }
              break;
          }
        }
      }

      return ValidationResult.ValidResult;
    }
    #endregion
  }

  /// <summary>
  /// ToString returns the name, so the service combo box shows descriptions without an item
  /// template.
  /// </summary>
  public class ValueNamePair
  {
    #region Instance Fields

    private readonly string name;
    private readonly string value;

    #endregion

    #region Constructors and Destructors

    public ValueNamePair(string value, string name)
    {
      this.value = value;
      this.name = name;
    }

    #endregion

    public string Value
    {
      get
      {
        return this.value;
      }
    }

    public string Name
    {
      get
      {
        return this.name;
      }
    }

    public override string ToString()
    {
      return this.name;
    }
  }
}
