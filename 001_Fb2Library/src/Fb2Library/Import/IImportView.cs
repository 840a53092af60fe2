using System.Collections.Generic;
using Infragistics.Windows.DataPresenter;

namespace Fb2Library.Import
{
    /// <summary>
    /// The process log as its context-menu commands see it: the selected rows, the entry in focus
    /// with its source book and the library book it matched, and the progress of the book being
    /// worked on.
    /// </summary>
    internal interface IImportView
    {
        SelectedRecordCollection SelectedItems { get; }

        Fb2DocumentEntry SelectedDocumentEntry { get; }

        BriefBookInfo SourceBookInfo { get; }

        BriefBookInfo LibraryBookInfo { get; }

        ProcessingState BookProcessingState { get; set; }

        int CurrentItemProgress { get; set; }

        /// <summary>
        /// The import the log belongs to.
        /// </summary>
        ImportRunner ViewModel { get; }

        /// <summary>
        /// Adds the books of these entries to the library as new books (the import's CreateNewItems);
        /// gives what the caller shows when it is done.
        /// </summary>
        object AppendNewBookItems(IEnumerable<Fb2DocumentEntry> entries);
    }

    /// <summary>
    /// What the process log is busy with.
    /// </summary>
    internal enum ProcessingState
    {
        Default,
        Processing
    }
}
