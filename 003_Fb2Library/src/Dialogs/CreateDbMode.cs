namespace Fb2Library.Dialogs
{
    /// <summary>
    /// The values of CreateDbOptions.WorkMode that the create-database dialog treats apart. In
    /// mode 2 the library is built from a collection file ("Index only"), which is chosen in the
    /// options panel.
    /// </summary>
    public static class CreateDbMode
    {
        public const int Wizard = 2;
    }
}
