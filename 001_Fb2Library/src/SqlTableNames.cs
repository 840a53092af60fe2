/*
 * Finds the name of the physical table a BLToolkit SQL query reads or updates, unwrapping table
 * sources until a plain table is reached.
 */
using System;
using BLToolkit.Data.Sql;

internal static class SqlTableNames
{
    private static string ResolveSourceTableName(ISqlTableSource instance)
    {
        // Only a plain table yields a name, and a table source is unwrapped recursively; any other
        // element type gives an empty string.
        switch (instance.ElementType)
        {
            case QueryElementType.SqlTable:
                var sqlTable = (SqlTable) instance;
                if (sqlTable.SqlTableType == SqlTableType.Table)
                {
                    return sqlTable.Name;
                }

                break;
            case QueryElementType.TableSource:
                return ResolveSourceTableName(((SqlQuery.TableSource) instance).Source);
        }
        return string.Empty;
    }

    /// <summary>
    /// Determines table source of query elements.
    /// </summary>
    /// <param name="sql">Source sql expression.</param>
    /// <returns>Real table name.</returns>
    public static string ResolveSourceTableName(this SqlQuery sql)
    {
        if (sql == null)
            throw new ArgumentNullException("sql");

        // An UPDATE resolves its target table; otherwise the first FROM source is used, so the
        // query must have at least one FROM table.
        if (sql.Update.Table != null)
        {
            return
                (sql.Update.Table == sql.From.Tables[0].Source
                     ? ResolveSourceTableName(sql.From.Tables[0].Source)
                     : ResolveSourceTableName(sql.Update.Table));
        }
        return ResolveSourceTableName(sql.From.Tables[0].Source);
    }
}
