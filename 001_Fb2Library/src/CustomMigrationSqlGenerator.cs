/*
 * Turns a list of migration operations into SQL text by overriding the base generator's hooks.
 * Table, column, key and index names are written exactly as given, with no quoting. Table creation
 * writes each column's name, type, nullability and default value. A single-column primary key is
 * folded into its column's definition. The sequence for that table, and the foreign keys whose
 * subset table is that table, are written inline and then removed from the shared
 * MigrationOperations list. Raw SQL and action operations are handled here, sequence operations
 * produce no output, and every other kind goes to the base class.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Fb2Library.Data.Migrations;
using Microsoft.CSharp.RuntimeBinder;

internal sealed class CustomMigrationSqlGenerator : MigrationSqlGenerator
{
    /// <summary>
    /// The operations go to the base constructor; the table and column generators below read
    /// entries from the inherited MigrationOperations and remove some of them.
    /// </summary>
    public CustomMigrationSqlGenerator(IEnumerable<MigrationOperation> operations )
        : base(operations)
    {
    }

    /// <summary>
    /// Returns the table name unchanged, so table names reach the SQL exactly as stored.
    /// </summary>
    protected override string Name(string name )
    {
        return name;
    }

    /// <summary>
    /// Returns the identifier unchanged, so column, key and index names are written without quoting
    /// or escaping.
    /// </summary>
    protected override string Quote(string identifier )
    {
        return identifier;
    }

    /// <summary>
    /// Renders a <see cref="MigrationOperation"/> into a SQL string.
    /// </summary>
    protected override void Generate(MigrationOperation migrationOperation )
    {
        // Raw SQL is written verbatim and closed as one statement; action operations go through
        // ActionOperationStatement; every other kind falls to the base generator.
        if (migrationOperation is RawSqlOperation)
        {
            // Each statement gets its own writer, which the using block disposes after Statement
            // has taken the text.
            using (var writer = Writer())
            {
                // The SQL text is written as is, with no checks on its content.
                writer.Write(((RawSqlOperation)migrationOperation).Sql);
                Statement(writer);
            }
        }
        else if (migrationOperation is ActionOperation)
        {
            // Action operations are wrapped in ActionOperationStatement, which is passed to
            // Statement directly instead of text from a writer.
            Statement(new ActionOperationStatement((ActionOperation)migrationOperation));
        }
        else 
        {
            base.Generate(migrationOperation);
        }
    }

    /// <summary>
    /// Maps each SqlType to a fixed type string. String-like and binary types may add a length and
    /// a collation suffix. Unlisted types throw ArgumentOutOfRangeException, so any new SqlType
    /// member needs a case here.
    /// </summary>
    protected override void BuildColumnType(TextWriter writer, ColumnModel column )
    {
        switch (column.Type)
        {
            case SqlType.Int32:
                // Returning here has the same effect as break, because nothing follows the switch.
                writer.Write(StringTable.ejy(2004219392));
                return;

            case SqlType.Boolean:
            case SqlType.Byte:
                writer.Write(StringTable.ejy(2004216840));
                break;

            case SqlType.Int16:
                writer.Write(StringTable.ejy(2004216859));
                break;

            case SqlType.DateTime:
                writer.Write(StringTable.ejy(2004219490));
                break;

            case SqlType.Date:
                writer.Write(StringTable.ejy(2004216945));
                break;

            case SqlType.DateTimeOffset:
                writer.Write(StringTable.ejy(2004219511));
                break;

            case SqlType.Guid:
                writer.Write(StringTable.ejy(2004216924));
                break;

            case SqlType.Decimal:
                writer.Write(StringTable.ejy(2004217006));
                break;

            case SqlType.Double:
                writer.Write(StringTable.ejy(2004219512));
                break;

            case SqlType.String:
            case SqlType.Xml:
                writer.Write(StringTable.ejy(2004216973));
                // A length is appended only when MaxLength has a value. For example, MaxLength 50
                // puts 50 between the fixed opening and closing tokens.
                if (column.MaxLength != null)
                {
                    writer.Write(StringTable.ejy(2004193331) + column.MaxLength + StringTable.ejy(2004193395));
                }
                // The collation is appended after its own prefix token, and only when it is
                // non-empty.
                if (!string.IsNullOrEmpty(column.Collate))
                {
                    writer.Write(StringTable.ejy(2004217066) + column.Collate);
                }
                break;

            // Fixed-length strings, ANSI strings and binary share one base type, with the same
            // length and collation handling as String.
            case SqlType.AnsiString:
            case SqlType.AnsiStringFixedLength:
            case SqlType.StringFixedLength:
            case SqlType.Binary:
                writer.Write(StringTable.ejy(2004217082));
                if (column.MaxLength != null)
                {
                    writer.Write(StringTable.ejy(2004193331) + column.MaxLength + StringTable.ejy(2004193395));
                }
                if (!string.IsNullOrEmpty(column.Collate))
                {
                    writer.Write(StringTable.ejy(2004217066) + column.Collate);
                }
                break;

            case SqlType.Time:
            case SqlType.TimeSpan:
            case SqlType.Timestamp:
                writer.Write(StringTable.ejy(2004213974));
                break;
            case SqlType.Int64:
                writer.Write(StringTable.ejy(2004216614));
                break;

            case SqlType.Single:
                writer.Write(StringTable.ejy(2004216621));
                break;

            case SqlType.SByte:
                writer.Write(StringTable.ejy(2004219466));
                break;

            case SqlType.UInt16:
                // UInt16 writes the same text as Int16.
                writer.Write(StringTable.ejy(2004216859));
                break;

            case SqlType.UInt32:
                writer.Write(StringTable.ejy(2004219485));
                break;

            case SqlType.UInt64:
            case SqlType.RowVersion:
                writer.Write(StringTable.ejy(2004219561));
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Writes one column definition: the name, a separator, the type, then identity handling, the
    /// nullability marker and any default value.
    /// </summary>
    protected override void Generate(CreateTableOperation createTableOperation, ColumnModel columnModel, IndentedTextWriter indentedTextWriter )
    {
        indentedTextWriter.Write(Quote(columnModel.Name));
        indentedTextWriter.Write(StringTable.ejy(2004193598));
        BuildColumnType(indentedTextWriter, columnModel);

        // flag1 starts as the column's nullability. It is forced to true for an identity column,
        // so the marker written when it is false is skipped.
        var flag1 = columnModel.IsNullable;

        //idenitty
        if (createTableOperation.PrimaryKey != null)
        {
            var addPrimaryKeyOperation = createTableOperation.PrimaryKey;
            // A key is treated as identity only when it has exactly one column and that column
            // matches this one by name. Composite keys are left for the table-level constraint.
            if (addPrimaryKeyOperation.Columns.Count == 1 &&
                addPrimaryKeyOperation.Columns.FirstOrDefault(column => column == columnModel.Name) != null)
            {
                indentedTextWriter.Write(StringTable.ejy(2004219580));
                // If a sequence was created for the same table, an extra token is written and the
                // sequence operation is removed from MigrationOperations, so it is used up here.
                var createSequenceOperation =
                    MigrationOperations.OfType<CreateSequenceOperation>().FirstOrDefault(seq => seq.TableName == createTableOperation.TableName);
                if (createSequenceOperation != null)
                {
                    indentedTextWriter.Write(StringTable.ejy(2004219531));
                    MigrationOperations.Remove(createSequenceOperation);
                }
                // The key had one column, so removing it leaves the key empty and PrimaryKey
                // becomes null. For example, a key on ID alone goes to zero columns, and the table
                // generator then writes no separate constraint. This changes the shared
                // createTableOperation itself.
                addPrimaryKeyOperation.Columns.Remove(columnModel.Name);
                if (addPrimaryKeyOperation.Columns.Count == 0)
                {
                    createTableOperation.PrimaryKey = null;
                }
                flag1 = true;
            }
        }

        if (!flag1)
            indentedTextWriter.Write(StringTable.ejy(2004219620));

        //Constant
        if (columnModel.DefaultValue != null)
        {
            // A default value is written as a prefix token followed by the converted value. Both
            // the conversion and the write are invoked by name through the dynamic binder, with
            // the method names taken from the string table.
            indentedTextWriter.Write(StringTable.ejy(2004219636));
            // The call sites are created on first use and cached in static fields shared by all
            // instances.
            if (DynamicCallSites.WriteSite == null)
            {
                DynamicCallSites.WriteSite = CallSite<Action<CallSite, IndentedTextWriter, object>>.Create(
                    Binder.InvokeMember(CSharpBinderFlags.ResultDiscarded, StringTable.ejy(2004219588), null, typeof(CustomMigrationSqlGenerator),
                        new[]
                        {
                            CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType, null),
                            CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null)
                        }));
            }
            if (DynamicCallSites.ValueSite == null)
            {
                // InvokeSimpleName binds to a method on this generator. Because the second
                // argument has flags None, the default value's runtime type chooses the overload.
                DynamicCallSites.ValueSite = CallSite<Func<CallSite, CustomMigrationSqlGenerator, object, object>>.Create(
                    Binder.InvokeMember(CSharpBinderFlags.InvokeSimpleName, StringTable.ejy(2004219592), null, typeof(CustomMigrationSqlGenerator),
                        new[]
                        {
                            CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType, null),
                            CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null)
                        }));
            }
            // The value is converted first, then handed to the writer call site.
            var value = DynamicCallSites.ValueSite.Target(DynamicCallSites.ValueSite, this, columnModel.DefaultValue);
            DynamicCallSites.WriteSite.Target(DynamicCallSites.WriteSite, indentedTextWriter, value);
        }
    }

    /// <summary>
    /// Writes the table statement: a header with the table name, then the indented column
    /// definitions with separators between them, then the primary key constraint if one remains,
    /// then this table's foreign keys, and finally a closing token.
    /// </summary>
    protected override void Generate(CreateTableOperation createTableOperation )
    {
        IndentedTextWriter indentedTextWriter = null;

        try
        {
            indentedTextWriter = Writer();
            indentedTextWriter.WriteLine(StringTable.ejy(2004219611) + Name(createTableOperation.TableName) + StringTable.ejy(2004219191));
            indentedTextWriter.Indent += 1;
            // count and num place a separator only between columns. With 3 columns, num values 0
            // and 1 are below 2, so two separators are written and none follows the last column.
            var count = createTableOperation.Columns.Count;
            var num = 0;

            foreach (var columnModel in createTableOperation.Columns)
            {
                Generate(createTableOperation, columnModel, indentedTextWriter);
                if (num++ < count - 1)
                    indentedTextWriter.WriteLine(StringTable.ejy(2004219196));
            }
            // Reached only when no column definition consumed the key, as with a key of two or
            // more columns.
            if (createTableOperation.PrimaryKey != null)
            {
                // A separator is needed here because the last column wrote none.
                indentedTextWriter.WriteLine(StringTable.ejy(2004219196));
                indentedTextWriter.Write(StringTable.ejy(2004219140));
                indentedTextWriter.Write(Quote(createTableOperation.PrimaryKey.Name));
                indentedTextWriter.Write(StringTable.ejy(2004219154));
                indentedTextWriter.Write(string.Join(StringTable.ejy(2004193386), createTableOperation.PrimaryKey.Columns.Select(Quote)));
                indentedTextWriter.WriteLine(StringTable.ejy(2004193395));
            }
            // ToArray takes a snapshot of the matching foreign keys, so the loop can remove them
            // from MigrationOperations without altering the sequence it iterates.
            var foreignKeyOperationList = MigrationOperations.OfType<AddForeignKeyOperation>().Where(fko => fko.SubsetTableName == createTableOperation.TableName).ToArray();
            if (foreignKeyOperationList.Length > 0)
            {
                indentedTextWriter.WriteLine(StringTable.ejy(2004219196));
                num = 0;
                foreach (var addForeignKeyOperation in foreignKeyOperationList)
                {
                    WriteForeignKey(addForeignKeyOperation, indentedTextWriter);
                    // Separators are counted the same way as for columns.
                    if (num++ < foreignKeyOperationList.Length - 1)
                    {
                        indentedTextWriter.WriteLine(StringTable.ejy(2004219196));
                    }
                    // Each foreign key written inline is removed from MigrationOperations.
                    MigrationOperations.Remove(addForeignKeyOperation);
                }
            }
            // The indent is restored before the closing token, so that token lines up with the
            // header.
            indentedTextWriter.Indent -= 1;
            indentedTextWriter.Write(StringTable.ejy(2004193395));
            Statement(indentedTextWriter);
        }
        finally
        {
            // The writer is disposed even if a column throws, for example on an unsupported
            // SqlType.
            if (indentedTextWriter != null)
            {
                ((IDisposable)indentedTextWriter).Dispose();
            }
        }
    }

    /// <summary>
    /// Renders one index column: the name, an optional collation, and a sort token only when a sort
    /// order is specified. Descending gets one token and any other specified order gets another.
    /// </summary>
    private string Quote(ColumnWithSortOrder column )
    {
        var stringBuilder = new StringBuilder();
        stringBuilder.Append(Quote(column.ColumnName));
        if (!string.IsNullOrEmpty(column.Collate))
        {
            stringBuilder.Append(StringTable.ejy(2004217066));
            stringBuilder.Append(column.Collate);
        }
        if (column.SortOrder != SortOrder.NotSpecified)
        {
            if (column.SortOrder == SortOrder.Descending)
            {
                stringBuilder.Append(StringTable.ejy(2004219247));
            }
            else
            {
                stringBuilder.Append(StringTable.ejy(2004219250));
            }
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Writes the index statement: a header, an optional unique token, the index name, the table
    /// name, and the column list between opening and closing tokens.
    /// </summary>
    protected override void Generate(CreateIndexOperation createIndexOperation )
    {
        using (var indentedTextWriter = Writer())
        {
            indentedTextWriter.Write(StringTable.ejy(2004219206));
            if (createIndexOperation.IsUnique)
            {
                indentedTextWriter.Write(StringTable.ejy(2004219208));
            }
            indentedTextWriter.Write(StringTable.ejy(2004219226));
            indentedTextWriter.Write(Quote(createIndexOperation.Name));
            indentedTextWriter.Write(StringTable.ejy(2004219311));
            indentedTextWriter.Write(Name(createIndexOperation.TableName));
            indentedTextWriter.Write(StringTable.ejy(2004193331));
            indentedTextWriter.Write(string.Join(StringTable.ejy(2004193386), createIndexOperation.Columns.Select(Quote)));
            indentedTextWriter.Write(StringTable.ejy(2004193395));

            Statement(indentedTextWriter);
        }
    }

    /// <summary>
    /// Produces no SQL for any sequence. A sequence that matches a created table is instead
    /// reflected in that table's key column and removed there.
    /// </summary>
    protected override void Generate(CreateSequenceOperation createSequenceOperation )
    {
    }

    /// <summary>
    /// Holds the two dynamic call sites used to write default values. They are filled on first use
    /// and shared by every generator instance.
    /// </summary>
    private static class DynamicCallSites
    {
        public static CallSite<Action<CallSite, IndentedTextWriter, object>> WriteSite;
        public static CallSite<Func<CallSite, CustomMigrationSqlGenerator, object, object>> ValueSite;
    }
}
