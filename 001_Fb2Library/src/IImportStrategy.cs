using System;
using System.Collections.Generic;
using Fb2Library;
using Fb2Library.ObjectModel;

namespace Fb2Library.Import
{
    /// <summary>
    /// One source of books to import: it lists the entries of a source, opens a scope for a run,
    /// makes the log entry of each processed book and reads its metadata (in brief, for the log's
    /// book view), and gives the serializer of its import log.
    /// </summary>
    internal interface IImportStrategy
    {
        IEnumerable<ImportEntry> EnumerateEntries(ImportSourceBase source, ITaskToken token);

        IImportScope CreateScope(ImportSourceBase source, IEnumerable<ImportEntry> entries);

        Fb2DocumentEntry CreateDocumentEntry(IImportScope scope, ImportEntry entry);

        IFictionBook GetMetadata(IImportScope scope, ImportEntry entry);

        BriefBookInfo GetBriefInfo(ImportSourceBase source, Fb2DocumentEntry document);

        ImportLogSerializer CreateOptions();
    }

    /// <summary>
    /// What a strategy holds open while entries are processed.
    /// </summary>
    internal interface IImportScope : IDisposable
    {
    }
}
