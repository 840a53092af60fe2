using System.Windows.Input;
using Fb2Library.Commands;

namespace Fb2Library
{
	/// <summary>
	/// Commands of the main window. The recent-list commands are composites the window and the
	/// recent items view model register their handlers with; the routed ones reach the window's
	/// *_Executed handlers through its command bindings.
	/// </summary>
	public static class MainWindowCommands
	{
		public static readonly CompositeCommand OpenRecentItemCommand = new CompositeCommand();
		public static readonly CompositeCommand PinRecentItemCommand = new CompositeCommand();
		public static readonly CompositeCommand UnpinRecentItemCommand = new CompositeCommand();
		public static readonly CompositeCommand RemoveFromRecentListCommand = new CompositeCommand();

		public static readonly RoutedCommand ConnectToServerCommand = new RoutedCommand("ConnectToServer", typeof(MainWindowCommands));
		public static readonly RoutedCommand ShowOptionsCommand = new RoutedCommand("ShowOptions", typeof(MainWindowCommands));
		public static readonly RoutedCommand CreateLegacyDbCommand = new RoutedCommand("CreateLegacyDb", typeof(MainWindowCommands));
		public static readonly RoutedCommand CreateDbCommand = new RoutedCommand("CreateDb", typeof(MainWindowCommands));
		public static readonly RoutedCommand CreateDbFromFileCommand = new RoutedCommand("CreateDbFromFile", typeof(MainWindowCommands));
		public static readonly RoutedCommand ImportFromFileSystemCommand = new RoutedCommand("ImportFromFileSystem", typeof(MainWindowCommands));
		public static readonly RoutedCommand AuthenticateUserCommand = new RoutedCommand("AuthenticateUser", typeof(MainWindowCommands));
		public static readonly RoutedCommand LogoutUserCommand = new RoutedCommand("LogoutUser", typeof(MainWindowCommands));
		public static readonly RoutedCommand OpenUrlInBrowserCommand = new RoutedCommand("OpenUrlInBrowser", typeof(MainWindowCommands));
		public static readonly RoutedCommand GoOnlineModeCommand = new RoutedCommand("GoOnlineMode", typeof(MainWindowCommands));
		public static readonly RoutedCommand GoOfflineModeCommand = new RoutedCommand("GoOfflineMode", typeof(MainWindowCommands));
	}
}
