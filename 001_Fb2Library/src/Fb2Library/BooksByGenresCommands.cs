/*
 * Declares one routed command, owned by BooksByGenres and tagged for the genre list's context
 * menu.
 */
using Fb2Library;
using System.ComponentModel.Composition;
using System.Windows.Input;

namespace Fb2Library
{
    internal static class BooksByGenresCommands
    {
        [ExportCommandAttribute("GenreList.ContextMenu", LabelTitle = "Add a new book...", BeginGroup = false)]
        public static RoutedCommand AddEmptyBookCommand = new RoutedCommand(global::StringTable.ejy(2004197545), typeof(BooksByGenres));
    }
}
