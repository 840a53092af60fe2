/*
 * Turns migration operations into Firebird SQL by overriding the base generator's hooks for naming
 * and quoting, per-operation output, boolean literals and column types. Raw SQL and action
 * operations are handled here, and the rest falls to the base generator. The version update
 * becomes a single upsert of the SCHEMAINFO row under MigrationHistoryRepository2.Prefix, which is
 * the row that repository reads back to decide which migrations are pending.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using Fb2Library.Data.Migrations;

/// <summary>
/// Migration SQL generator for Firebird libraries (dialect 3): identifiers bare, as the data
/// provider writes them, Firebird's own column types, and the reached version kept in SCHEMAINFO.
/// </summary>
internal sealed class MigrationPlan : MigrationSqlGenerator
{
    public MigrationPlan(IEnumerable<MigrationOperation> operations)
        : base(operations)
    {
    }

    /// <summary>
    /// Names pass through unchanged and unquoted, so Firebird folds them to upper case and matches
    /// them without regard to case.
    /// </summary>
    protected override string Name(string name)
    {
        return name;
    }

    protected override string Quote(string identifier)
    {
        return identifier;
    }

    protected override void Generate(MigrationOperation migrationOperation)
    {
        // Raw SQL and action operations run as recorded; every other kind goes to the base.
        if (migrationOperation is RawSqlOperation)
        {
            // The recorded SQL is written with nothing added, and the writer is handed to
            // Statement inside the using block, before it is disposed.
            using (var writer = Writer())
            {
                writer.Write(((RawSqlOperation)migrationOperation).Sql);
                Statement(writer);
            }
        }
        else if (migrationOperation is ActionOperation)
        {
            Statement(new ActionOperationStatement((ActionOperation)migrationOperation));
        }
        else
        {
            base.Generate(migrationOperation);
        }
    }

    protected override void Generate(UpdateVersionOperation updateVersionOperation)
    {
        using (var writer = Writer())
        {
            // UPDATE OR INSERT ... MATCHING (Prefix) updates the row with this prefix or inserts
            // it when absent, so the first migration creates the row and later ones overwrite its
            // version. For version 12 the text is UPDATE OR INSERT INTO SCHEMAINFO (Prefix,
            // Version) VALUES ('FBL', 12) MATCHING (Prefix).
            writer.Write("UPDATE OR INSERT INTO SCHEMAINFO (Prefix, Version) VALUES ('" + MigrationHistoryRepository2.Prefix + "', " + updateVersionOperation.Version + ") MATCHING (Prefix)");
            Statement(writer);
        }
    }

    protected override string Generate(bool defaultValue)
    {
        return defaultValue ? "1" : "0";
    }

    protected override void BuildColumnType(TextWriter writer, ColumnModel column)
    {
        switch (column.Type)
        {
            case SqlType.TinyInt:
            case SqlType.SmallInt:
            case SqlType.Boolean:
            case SqlType.SByte:
                writer.Write("SMALLINT");
                break;

            case SqlType.Int:
            // UInt16 values reach 65535, beyond SMALLINT's 32767, so they take INTEGER; UInt32
            // likewise takes BIGINT below.
            case SqlType.UInt16:
                writer.Write("INTEGER");
                break;

            case SqlType.BigInt:
            case SqlType.UInt32:
            case SqlType.UInt64:
            case SqlType.RowVersion:
                writer.Write("BIGINT");
                break;

            case SqlType.Single:
                writer.Write("FLOAT");
                break;

            case SqlType.Double:
                writer.Write("DOUBLE PRECISION");
                break;

            case SqlType.Decimal:
            case SqlType.Currency:
                // A missing precision or scale defaults to 18 or 4, so a Decimal column with
                // neither becomes DECIMAL(18, 4), and one with Precision 10 only becomes
                // DECIMAL(10, 4).
                writer.Write("DECIMAL(" + (column.Precision ?? 18) + ", " + (column.Scale ?? 4) + ")");
                break;

            case SqlType.Guid:
                // A Guid is kept as its 16 raw bytes, and OCTETS keeps any character set
                // conversion away from it.
                writer.Write("CHAR(16) CHARACTER SET OCTETS");
                break;

            case SqlType.Char:
            case SqlType.NChar:
                writer.Write("CHAR(" + (column.MaxLength ?? 1) + ")");
                break;

            case SqlType.VarChar:
            case SqlType.NVarChar:
                // Without MaxLength a VARCHAR gets 252 characters, and a CHAR above gets 1.
                writer.Write("VARCHAR(" + (column.MaxLength ?? 252) + ")");
                break;

            case SqlType.VarCharMax:
            case SqlType.NVarCharMax:
            case SqlType.Text:
            case SqlType.NText:
            case SqlType.Xml:
                writer.Write("BLOB SUB_TYPE TEXT");
                break;

            case SqlType.Binary:
            case SqlType.FixedLengthBinaryMax:
                writer.Write("BLOB SUB_TYPE BINARY");
                break;

            case SqlType.Date:
                writer.Write("DATE");
                break;

            case SqlType.Time:
            case SqlType.TimeSpan:
                writer.Write("TIME");
                break;

            case SqlType.DateTime:
            case SqlType.TimeStamp:
            case SqlType.DateTimeOffset:
                writer.Write("TIMESTAMP");
                break;

            case SqlType.Custom:
                writer.Write(column.Sql);
                break;

            default:
                throw new NotSupportedException(column.Type.ToString());
        }

        // The character set and collation follow whichever type was written, including custom SQL,
        // e.g. VARCHAR(252) CHARACTER SET UTF8 COLLATE UNICODE_CI; each is skipped when null or
        // empty.
        if (!string.IsNullOrEmpty(column.CharacterSet))
        {
            writer.Write(" CHARACTER SET " + column.CharacterSet);
        }
        if (!string.IsNullOrEmpty(column.Collate))
        {
            writer.Write(" COLLATE " + column.Collate);
        }
    }
}
