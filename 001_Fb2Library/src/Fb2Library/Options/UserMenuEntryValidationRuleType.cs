namespace Fb2Library.Options
{
  /// <summary>
  ///     The field of a user menu entry that <see cref="UserMenuEntryValidationRule" /> checks.
  /// </summary>
  public enum UserMenuEntryValidationRuleType
  {
    Description,
    Application
  }
}
