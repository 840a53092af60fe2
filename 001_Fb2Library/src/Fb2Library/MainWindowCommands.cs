using System.Windows.Input;
using Fb2Library.Commands;

namespace Fb2Library
{
	/// <summary>
	/// Commands of the main window. The recent-list commands are composites the window and the
	/// recent items view model register their handlers with; the routed ones reach the window's
	/// *_Executed handlers through its command bindings. The backstage's New and Import tabs list
	/// the ones exported under their contracts, and the application menu the options.
	/// </summary>
	public static class MainWindowCommands
	{
		public static readonly CompositeCommand OpenRecentItemCommand = new CompositeCommand();
		public static readonly CompositeCommand PinRecentItemCommand = new CompositeCommand();
		public static readonly CompositeCommand UnpinRecentItemCommand = new CompositeCommand();
		public static readonly CompositeCommand RemoveFromRecentListCommand = new CompositeCommand();

		public static readonly RoutedCommand ConnectToServerCommand = new RoutedCommand("ConnectToServer", typeof(MainWindowCommands));
		[ExportCommand("Fb2Library.ApplicationMenu", LabelTitle = "Options")]
		public static readonly RoutedCommand ShowOptionsCommand = new RoutedCommand("ShowOptions", typeof(MainWindowCommands));
		[ExportCommand("ApplicationMenu.NewItemCommand", LabelTitle = "New library")]
		public static readonly RoutedCommand CreateLegacyDbCommand = new RoutedCommand("CreateLegacyDb", typeof(MainWindowCommands));
		public static readonly RoutedCommand CreateDbCommand = new RoutedCommand("CreateDb", typeof(MainWindowCommands));
		[ExportCommand("ApplicationMenu.NewItemCommand", LabelTitle = "New library from a collection file")]
		public static readonly RoutedCommand CreateDbFromFileCommand = new RoutedCommand("CreateDbFromFile", typeof(MainWindowCommands));
		[ExportCommand("ApplicationMenu.ImportCommand", LabelTitle = "Import from a folder")]
		public static readonly RoutedCommand ImportFromFileSystemCommand = new RoutedCommand("ImportFromFileSystem", typeof(MainWindowCommands));
		public static readonly RoutedCommand AuthenticateUserCommand = new RoutedCommand("AuthenticateUser", typeof(MainWindowCommands));
		public static readonly RoutedCommand LogoutUserCommand = new RoutedCommand("LogoutUser", typeof(MainWindowCommands));
		public static readonly RoutedCommand OpenUrlInBrowserCommand = new RoutedCommand("OpenUrlInBrowser", typeof(MainWindowCommands));
		public static readonly RoutedCommand GoOnlineModeCommand = new RoutedCommand("GoOnlineMode", typeof(MainWindowCommands));
		public static readonly RoutedCommand GoOfflineModeCommand = new RoutedCommand("GoOfflineMode", typeof(MainWindowCommands));
	}
}
