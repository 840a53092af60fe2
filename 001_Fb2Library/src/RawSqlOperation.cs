/*
 * Carries a fixed SQL string as a migration operation, which CustomMigrationSqlGenerator writes
 * verbatim as a single statement.
 */
using System;
using Fb2Library.Data.Migrations;

internal sealed class RawSqlOperation : MigrationOperation
{
    #region Fields
    private readonly string sql;
    #endregion

    #region Constructors
    public RawSqlOperation(string sql )
        {
        // Null is rejected at construction, so Sql never returns null; an empty string is still
        // accepted.
        if (sql == null)
        {
            throw new ArgumentNullException(StringTable.ejy(2004219314));
        }
        this.sql = sql;
    }
    #endregion

    #region Properties
    /// <summary>
    ///     Gets the database operation in SQL form.
    /// </summary>
    public string Sql
    {
        get
        {
            return sql;
        }
    }
    #endregion
}
