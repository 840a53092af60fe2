/// <summary>
/// Box hands back one of two shared boxed objects, reusing them instead of boxing each bool anew.
/// </summary>
internal static class BoxedBooleans
{
    internal static object falseValue = false;
    // ReSharper disable ConvertToConstant.Local
    internal static object trueValue = true;
    // ReSharper restore ConvertToConstant.Local

    internal static object Box(bool value)
    {
        if (value)
            return trueValue;

        return falseValue;
    }
}
