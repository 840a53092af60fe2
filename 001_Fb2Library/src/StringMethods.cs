using System;

/// <summary>
/// String helpers of the text readers.
/// </summary>
internal static class StringMethods
{
    /// <summary>
    /// Case-sensitive, culture-free comparison, as the markup names are compared.
    /// </summary>
    public static bool StringStrictEquals(string left, string right)
    {
        return String.Equals(left, right, StringComparison.Ordinal);
    }
}
