/*
 * Provider subclass that overrides only CreateSqlProvider, returning a new FdpSqlProvider.
 */
using BLToolkit.Data.DataProvider;
using BLToolkit.Data.Sql.SqlProvider;

internal sealed class FdpSqlDataProvider:FdpDataProvider {
    public override ISqlProvider CreateSqlProvider() {
        return new FdpSqlProvider();
    }
}
