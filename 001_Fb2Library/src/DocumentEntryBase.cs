/*
 * Holds the import metadata of one document and copies it onto a new entry whose construction a
 * subclass supplies through CreateEntry. BuildEntry first creates the entry from the source, then
 * overwrites its fields with the stored values, so these values replace whatever CreateEntry set.
 */
using System;
using Fb2Library.Import;

internal abstract class DocumentEntryBase<UE, TE> where UE : Fb2DocumentEntry
{
    private int? bookId;
    private ImportStatus status;
    private string fileName;
    private string originalFileName;
    private DateTime? fileDate;
    private long fileSize;
    private string errorText;
    private string backupFileName;

    protected abstract UE CreateEntry(TE source);

    public int? BookId { get { return bookId; } set { bookId = value; } }
    public ImportStatus Status { get { return status; } set { status = value; } }
    public string FileName { get { return fileName; } set { fileName = value; } }
    public string OriginalFileName { get { return originalFileName; } set { originalFileName = value; } }
    public DateTime? FileDate { get { return fileDate; } set { fileDate = value; } }
    public long FileSize { get { return fileSize; } set { fileSize = value; } }
    public string ErrorText { get { return errorText; } set { errorText = value; } }
    public string BackupFileName { get { return backupFileName; } set { backupFileName = value; } }

    public UE BuildEntry(TE source)
    {
        var result = CreateEntry(source);
        result.Status = Status;
        result.BookId = BookId;
        result.FileName = FileName;
        result.FileDate = FileDate;
        result.FileSize = FileSize;
        result.ErrorText = ErrorText;
        result.BackupFileName = BackupFileName;
        // An Updated entry with no backup name falls back to FileName: FileName "a.fb2" with
        // BackupFileName "" gives a result backup of "a.fb2". OriginalFileName is not copied here.
        if (result.Status == ImportStatus.Updated)
        {
            if (string.IsNullOrEmpty(BackupFileName))
                result.BackupFileName = FileName;
        }
        return result;
    }
}
