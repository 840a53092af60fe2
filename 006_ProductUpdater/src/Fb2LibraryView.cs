/*
 * Lists the library views that the view option can select.
 */
namespace ProductUpdater
{
    internal enum Fb2LibraryView
    {
        Default,
        Authors,
        Genres,
        Series,
        LibraryBrowser
    }
}
