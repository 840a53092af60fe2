namespace Fb2Library
{
    /// <summary>
    /// What an ABCButton stands for; a button that sets nothing stands for nothing.
    /// </summary>
    public enum ButtonType
    {
        None
    }
}
