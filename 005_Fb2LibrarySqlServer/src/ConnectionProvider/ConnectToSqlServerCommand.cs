/*
 * Registers a "MSSQL Server" entry in the connect-to-database menu. It hands the base command
 * SqlServerConnectionFactory as its factory type and, as a backstage tab, supplies a settings
 * object as content.
 */
namespace Fb2Library.SqlServer.ConnectionProvider {

    [ExportCommand(
        "Fb2Library.ConnectToDbMenu", 
        LabelTitle="MSSQL Server", 
        LargeImageSource="/Fb2Library.SqlServer;component/Images/mssql-server-24.png"
)]
    public class ConnectToSqlServerCommand : Fb2Library.Commands.LibraryCommand, IBackstageTab {
        public ConnectToSqlServerCommand()
            : base("ConnectToSqlServerCommand", typeof(SqlServerConnectionFactory)) {
        }

        public object Content {
            get {
                // Each read of Content builds a new settings object, so values typed into an
                // earlier instance are not carried over.
                return new SqlServerConnectionSettings();
            }
        }
    }
}
