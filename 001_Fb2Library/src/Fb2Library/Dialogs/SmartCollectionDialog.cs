namespace Fb2Library.Dialogs
{
    /// <summary>
    /// The dialog of a smart collection: its name, limit and filter, edited on the
    /// FilterControlAdapter the dialog holds as its data context.
    /// </summary>
    public sealed partial class SmartCollectionDialog : TaskDialog
    {
        public SmartCollectionDialog()
        {
            InitializeComponent();
            DataContext = new FilterControlAdapter();
        }
    }
}
