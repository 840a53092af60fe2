/*
 * Exposes five shared composite commands, created once when the type loads, which library browser
 * parts can use for adding folders, collections and smart collections and for deleting or editing
 * collections.
 */
using Fb2Library.Commands;

namespace Fb2Library {
	public static class LibraryBrowserCommands {
		public static readonly CompositeCommand NewCollectionFolderCommand = new CompositeCommand();
		public static readonly CompositeCommand NewCollectionCommand = new CompositeCommand();
		public static readonly CompositeCommand NewSmartCollectionCommand = new CompositeCommand();
		public static readonly CompositeCommand DeleteCollectionCommand = new CompositeCommand();
		public static readonly CompositeCommand EditCollectionCommand = new CompositeCommand();
	}
}
