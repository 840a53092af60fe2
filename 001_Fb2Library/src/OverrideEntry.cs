/// <summary>
/// Supplies entries for DocumentEntryBase: with no record it creates one from OriginalFileName
/// carrying the stored status, then sets the override metadata on the record and wraps it in a new
/// ImportTask.
/// </summary>
internal sealed class OverrideEntry : DocumentEntryBase<ImportTask, ImportRecord>
{
    private int? entryId;
    private string overrideMetadata;

    public int? EntryId { get { return entryId; } set { entryId = value; } }
    public string OverrideMetadata { get { return overrideMetadata; } set { overrideMetadata = value; } }

    protected override ImportTask CreateEntry(ImportRecord a)
    {
        if (a == null)
        {
            a = new ImportRecord(OriginalFileName);
            a.Status = Status;
        }
        a.OverrideMetadata = OverrideMetadata;
        return new ImportTask(a);
    }
}
