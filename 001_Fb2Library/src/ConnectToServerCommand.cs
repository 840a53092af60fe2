using System.Windows;
using Fb2Library;
using Fb2Library.Commands;

/// <summary>
/// The New tab's entry that connects to a library on a Firebird server: it raises the main
/// window's ConnectToServerCommand, whose dialog opens the library through LegacyDatabaseFactory.
/// </summary>
[ExportCommand("ApplicationMenu.NewItemCommand", Name = "ConnectToServerCommand", LabelTitle = "Connect to a server")]
internal sealed class ConnectToServerCommand : LibraryCommand, IConnectToServerCommand {
	public ConnectToServerCommand()
		: base("ConnectToServerCommand", typeof(Fb2Library.MainWindow)) {
	}

	public string ProviderName {
		get { return "Fdp"; }
	}

	protected override void OnExecute(object parameter) {
		MainWindowCommands.ConnectToServerCommand.Execute(parameter, Application.Current.MainWindow);
	}
}
