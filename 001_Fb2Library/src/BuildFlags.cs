/// <summary>
/// Helper class to handle program configuration
/// </summary>
internal static class BuildFlags
{
    /// <summary>
    /// Gets a value indicating whether this instance is release.
    /// </summary>
    /// <value><c>true</c> if this instance is release; otherwise, <c>false</c>.</value>
    public static bool IsRelease
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is debug.
    /// </summary>
    /// <value><c>true</c> if this instance is debug; otherwise, <c>false</c>.</value>
    public static bool IsDebug
    {
        get 
        {
            return false;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is for internal use only.
    /// </summary>
    /// <value><c>true</c> if this instance is internal; otherwise, <c>false</c>.</value>
    public static bool IsInternal
    {
        get
        {
            return true;
        }
    }
}
