/*
 * Keeps an entry's checked flag and import status, and Duplicate copies both onto a new entry
 * created by the subclass's CreateEntry.
 */
using Fb2Library.Import;

internal abstract class ImportEntryBase<UE> where UE : ImportEntry
{
    private bool isChecked;
    private ImportStatus status;

    protected abstract UE CreateEntry();

    public bool IsChecked { get { return isChecked; } set { isChecked = value; } }
    public ImportStatus Status { get { return status; } set { status = value; } }

    public UE Duplicate()
    {
        var result = CreateEntry();
        result.IsChecked = IsChecked;
        result.Status = Status;
        return result;
    }
}
