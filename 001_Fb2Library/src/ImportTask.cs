using Fb2Library.Import;

/// <summary>
/// The log entry of one file taken from the file system: it stands for its ImportRecord and
/// reads the file's address and metadata override from it.
/// </summary>
internal sealed class ImportTask : Fb2DocumentEntry
{
    private readonly ImportRecord record;

    public ImportTask(ImportRecord record)
        : base(record)
    {
        this.record = record;
        FileName = record.NameURI;
    }

    public string NameURI
    {
        get { return record.NameURI; }
    }

    public string OverrideMetadata
    {
        get { return record.OverrideMetadata; }
    }

    public override string DisplayTitle
    {
        get { return record.DisplayTitle; }
    }
}
