/// <summary>
/// Argument messages shared by the settings classes.
/// </summary>
internal static class CommonStrings
{
    public const string ArgumentExceptionKeyIsNull = "Key is null or empty.";

    public const string ArgumentNullExceptionValue = "value";
}
