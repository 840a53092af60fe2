/*
 * A module export with on-demand initialization; Initialize does nothing, so the export carries
 * only its metadata.
 */
using Fb2Library.Modularity;

namespace Fb2Library.SqlServer
{
    [ModuleExport(typeof (SqlServerModule), FriendlyName = "MSSQL Server Tools", Description = "The module adds support for MS SQL Server databases", InitializationMode = InitializationMode.OnDemand, ModuleIcon = "/Fb2Library.SqlServer;component/Images/mssql-server-32.png")]
    public class SqlServerModule : IModule
    {
        public void Initialize()
        {
        }

    }
}
