namespace Fb2Library.Dialogs
{
    /// <summary>
    /// The dialog of a smart collection: its name, limit and filter, edited on the
    /// FilterControlAdapter the dialog holds as its data context.
    /// </summary>
    public sealed class SmartCollectionDialog : TaskDialog
    {
        public SmartCollectionDialog()
        {
            DataContext = new FilterControlAdapter();
            Content = new FilterEditor();
        }
    }
}
