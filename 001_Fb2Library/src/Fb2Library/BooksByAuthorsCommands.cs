/*
 * Declares WPF routed commands owned by the BooksByAuthors type, four of them tagged with
 * ExportCommand for "AuthorList.ContextMenu" and ordered by AfterCommand strings that name other
 * command fields.
 */
using System.Windows;
using System.Windows.Input;
using Fb2Library.Properties;

namespace Fb2Library
{
	static class BooksByAuthorsCommands
	{
		/// <summary>
		/// Unlike the other commands here, this one carries no ExportCommand attribute.
		/// </summary>
		public static RoutedCommand CopyAuthorNameCommand
			= new RoutedCommand("CopyAuthorName", typeof (BooksByAuthors));

		/// <summary>
		/// AfterCommand names a field not declared in this class, and LabelTitle is literal text
		/// because no ResourceType is set.
		/// </summary>
		[ExportCommand(@"AuthorList.ContextMenu", LabelTitle = "Add a new book...", AfterCommand = "EditAuthorInfoCommand", BeginGroup = false)]
		public static RoutedCommand AddEmptyBookCommand
			= new RoutedCommand("AddEmptyBook", typeof (BooksByAuthors));

		/// <summary>
		/// With ResourceType set to Strings, LabelTitle is a resource key; AfterCommand matches the
		/// field name above, so renaming that field means updating this string.
		/// </summary>
		[ExportCommand(@"AuthorList.ContextMenu", LabelTitle = "BooksByAuthors_MergeAuthorsCommand", AfterCommand = "AddEmptyBookCommand", BeginGroup = true, ResourceType = typeof(Strings))]
		public static RoutedUICommand MergeAuthorsCommand
			= new RoutedUICommand("MergeAuthors", "MergeAuthors", typeof (BooksByAuthors));

		[ExportCommand(@"AuthorList.ContextMenu", LabelTitle = "BooksByAuthors_MarkAuthorAsSynonymCommand", AfterCommand = "MergeAuthorsCommand", ResourceType = typeof(Strings))]
		public static RoutedUICommand MarkAuthorAsSynonymCommand
			= new RoutedUICommand("MarkAuthorAsSynonym","MarkAuthorAsSynonym", typeof (BooksByAuthors));

		/// <summary>
		/// Opens the selected author's metadata page (AuthorMetadataView).
		/// </summary>
		[ExportCommand(@"AuthorList.ContextMenu", LabelTitle = "Metadata...")]
		public static RoutedCommand ViewMetadataCommand
			= new RoutedCommand("ViewMetadata", typeof (BooksByAuthors));
	}
}
