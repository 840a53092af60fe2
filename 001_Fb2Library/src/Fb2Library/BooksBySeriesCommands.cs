/*
 * Defines the routed command for adding a new book, exported by attribute into the series list's
 * context menu.
 */
using System.Windows.Input;
using Fb2Library.Extensibility;

namespace Fb2Library {
	internal static class BooksBySeriesCommands {
		[ExportCommand("SerieList.ContextMenu", LabelTitle = "Add a new book...", BeginGroup = false)]
		public static RoutedCommand AddEmptyBookCommand = new RoutedCommand("AddEmptyBookCommand", typeof(BooksBySeries));
	}
}
