/*
 * Extends the BLToolkit SQLite SQL provider so that an UPDATE whose source table resolves to
 * "TargetTable" (case-insensitive) has its SET item for the field "ExcludedColumn" removed.
 * Finalize first checks aliases and runs the base finalization, then applies this removal.
 * CreateSqlProvider returns this type, so providers created from it keep the same behaviour.
 */
using System;
using BLToolkit.Data.Sql;
using BLToolkit.Data.Sql.SqlProvider;

internal sealed class SqliteUpdateProvider : SQLiteSqlProvider
{
    protected override ISqlProvider CreateSqlProvider()
    {
        return new SqliteUpdateProvider();
    }

    public override string Name
    {
        get
        {
            return "SqliteUpdateProvider";
        }
    }

    private static SqlQuery RemoveExcludedColumn(SqlQuery query)
    {
        if (query.IsUpdate)
        {
            var update = query.Update;
            if (string.Compare(SqlTableNames.ResolveSourceTableName(query), "TargetTable", StringComparison.OrdinalIgnoreCase) == 0)
            {
                SqlQuery.SetExpression excluded = null;
                // Only the first matching SET item is taken; the field name is matched
                // case-sensitively, and items whose target is not a plain SqlField are skipped.
                foreach (SqlQuery.SetExpression item in update.Items)
                {
                    if (item.Column.ElementType == QueryElementType.SqlField)
                    {
                        var field = (SqlField)item.Column;
                        if (field.Name == "ExcludedColumn")
                        {
                            excluded = item;
                            break;
                        }
                    }
                }
                if (excluded != null)
                {
                    update.Items.Remove(excluded);
                }
            }
        }
        return query;
    }

    public override SqlQuery Finalize(SqlQuery query)
    {
        CheckAliases(query, int.MaxValue);
        var result = base.Finalize(query);
        // The removal runs after base.Finalize, so it acts on the already finalized query;
        // non-UPDATE queries pass through unchanged.
        result = RemoveExcludedColumn(result);
        return result;
    }
}
