/*
 * Generate copies the operations into a work list and keeps taking the first one off. It
 * dispatches each operation by runtime type to an overload, which writes SQL into a fresh
 * IndentedTextWriter and adds the text to the statement list through Statement. An operation is
 * removed before it is written, so its overload sees only the operations after it. Column defaults
 * are written by the value overloads, which are chosen at run time through dynamic. Every overload
 * is virtual, so a dialect can replace a single statement form; UpdateVersionOperation has no base
 * form at all.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Fb2Library.Data.Migrations
{
    /// <summary>
    /// Turns recorded operations into SQL statements, one operation after another in recorded
    /// order. A subclass writes its dialect's names and types; while one operation is written it
    /// may take later ones out of MigrationOperations and fold them into the same statement.
    /// </summary>
    public abstract class MigrationSqlGenerator : MigrationGenerator
    {
        /// <summary>
        /// The input as given. Generate copies it on every call, so a repeated call starts again
        /// from the full list.
        /// </summary>
        private readonly IEnumerable<MigrationOperation> operations;
        /// <summary>
        /// Null until Generate runs, so subclasses may read MigrationOperations only during
        /// generation.
        /// </summary>
        private List<MigrationOperation> migrationOperations;
        /// <summary>
        /// A new list is made on each call, so a list returned earlier is not changed by a later
        /// call.
        /// </summary>
        private List<MigrationStatement> statements;

        protected MigrationSqlGenerator(IEnumerable<MigrationOperation> operations)
        {
            if (operations == null)
                throw new ArgumentNullException("operations");

            this.operations = operations;
        }

        /// <summary>
        /// The operations not written yet.
        /// </summary>
        protected List<MigrationOperation> MigrationOperations
        {
            get { return migrationOperations; }
        }

        public override IEnumerable<MigrationStatement> Generate()
        {
            // Copying keeps the caller's sequence unchanged while overloads remove the operations
            // they fold.
            migrationOperations = new List<MigrationOperation>(operations);
            statements = new List<MigrationStatement>();

            // The loop also counts removals made by overloads and ends only when the list is
            // empty.
            while (migrationOperations.Count > 0)
            {
                MigrationOperation operation = migrationOperations[0];
                // The operation is removed before dispatch, so it is absent from
                // MigrationOperations while it is written and cannot fold itself.
                migrationOperations.RemoveAt(0);
                Generate(operation);
            }

            return statements;
        }

        /// <summary>
        /// Name is used for table names and Quote for columns, keys, indexes and sequences, so a
        /// dialect can write the two kinds differently.
        /// </summary>
        protected abstract string Name(string name);

        protected abstract string Quote(string identifier);

        /// <summary>
        /// Writes only the type text, such as a Custom column's Sql. The caller then adds NOT NULL
        /// and DEFAULT after it.
        /// </summary>
        protected abstract void BuildColumnType(TextWriter writer, ColumnModel column);

        /// <summary>
        /// Any other operation type throws NotSupportedException with its type name and stops the
        /// whole Generate, unless a subclass overrides this method.
        /// </summary>
        protected virtual void Generate(MigrationOperation migrationOperation)
        {
            if (migrationOperation is CreateTableOperation)
                Generate((CreateTableOperation)migrationOperation);
            else if (migrationOperation is AddColumnOperation)
                Generate((AddColumnOperation)migrationOperation);
            else if (migrationOperation is AddPrimaryKeyOperation)
                Generate((AddPrimaryKeyOperation)migrationOperation);
            else if (migrationOperation is AddForeignKeyOperation)
                Generate((AddForeignKeyOperation)migrationOperation);
            else if (migrationOperation is CreateIndexOperation)
                Generate((CreateIndexOperation)migrationOperation);
            else if (migrationOperation is CreateSequenceOperation)
                Generate((CreateSequenceOperation)migrationOperation);
            else if (migrationOperation is DropTableOperation)
                Generate((DropTableOperation)migrationOperation);
            else if (migrationOperation is DropIndexOperation)
                Generate((DropIndexOperation)migrationOperation);
            else if (migrationOperation is UpdateVersionOperation)
                Generate((UpdateVersionOperation)migrationOperation);
            else
                throw new NotSupportedException(migrationOperation.GetType().Name);
        }

        /// <summary>
        /// CREATE TABLE with its columns and its key; foreign keys follow as statements of their
        /// own.
        /// </summary>
        protected virtual void Generate(CreateTableOperation createTableOperation)
        {
            using (IndentedTextWriter writer = Writer())
            {
                // For a table Books with a key column Id and a column Title, this writes the
                // CREATE line, then indented lines for Id and Title separated by a comma, a comma
                // and the CONSTRAINT PK_Books PRIMARY KEY (Id) line, and a closing parenthesis on
                // a line of its own.
                writer.WriteLine("CREATE TABLE " + Name(createTableOperation.TableName) + " (");
                writer.Indent++;
                for (int i = 0; i < createTableOperation.Columns.Count; i++)
                {
                    Generate(createTableOperation, createTableOperation.Columns[i], writer);
                    // A comma goes only between columns; the key clause below writes its own
                    // leading comma.
                    if (i < createTableOperation.Columns.Count - 1)
                        writer.WriteLine(",");
                }
                // PrimaryKey comes from columns marked as key in FluentCreateTable or from
                // FluentAddTableOptions.PrimaryKey; when it is null, no key clause is written.
                if (createTableOperation.PrimaryKey != null)
                {
                    writer.WriteLine(",");
                    writer.Write("CONSTRAINT " + Quote(createTableOperation.PrimaryKey.Name) + " PRIMARY KEY (");
                    writer.Write(string.Join(", ", createTableOperation.PrimaryKey.Columns.Select(Quote)));
                    writer.Write(")");
                }
                // Ends the last line, so after Indent-- the closing parenthesis starts unindented.
                writer.WriteLine();
                writer.Indent--;
                writer.Write(")");
                // Statement reads the text from the inner StringWriter, so it has to run before
                // the using block disposes the writer.
                Statement(writer);
            }
        }

        protected virtual void Generate(CreateTableOperation createTableOperation, ColumnModel column, IndentedTextWriter writer)
        {
            // Writes the quoted name, the type, NOT NULL and DEFAULT in that order; CREATE TABLE
            // and ALTER TABLE ADD share this text.
            writer.Write(Quote(column.Name));
            writer.Write(" ");
            BuildColumnType(writer, column);
            if (!column.IsNullable)
                writer.Write(" NOT NULL");
            if (column.DefaultValue != null)
                writer.Write(" DEFAULT " + Generate((dynamic)column.DefaultValue));
        }

        protected virtual void Generate(AddColumnOperation addColumnOperation)
        {
            using (IndentedTextWriter writer = Writer())
            {
                writer.Write("ALTER TABLE " + Name(addColumnOperation.TableName) + " ADD ");
                // A new CreateTableOperation is made here only to reach the shared column
                // overload; it is never added to the statements.
                Generate(new CreateTableOperation(addColumnOperation.TableName), addColumnOperation.Column, writer);
                Statement(writer);
            }
        }

        protected virtual void Generate(AddPrimaryKeyOperation addPrimaryKeyOperation)
        {
            using (IndentedTextWriter writer = Writer())
            {
                // Covers keys recorded as operations of their own. A key attached to a
                // CreateTableOperation is written inside CREATE TABLE instead.
                writer.Write("ALTER TABLE " + Name(addPrimaryKeyOperation.TableName) + " ADD CONSTRAINT " + Quote(addPrimaryKeyOperation.Name) + " PRIMARY KEY (");
                writer.Write(string.Join(", ", addPrimaryKeyOperation.Columns.Select(Quote)));
                writer.Write(")");
                Statement(writer);
            }
        }

        protected virtual void Generate(AddForeignKeyOperation addForeignKeyOperation)
        {
            using (IndentedTextWriter writer = Writer())
            {
                writer.Write("ALTER TABLE " + Name(addForeignKeyOperation.SubsetTableName) + " ADD ");
                WriteForeignKey(addForeignKeyOperation, writer);
                Statement(writer);
            }
        }

        /// <summary>
        /// The constraint text alone, so a generator can also write it inside CREATE TABLE.
        /// </summary>
        protected virtual void WriteForeignKey(AddForeignKeyOperation addForeignKeyOperation, IndentedTextWriter writer)
        {
            // For example, Books(AuthorId) referencing Authors(Id) with a Cascade delete action
            // gives CONSTRAINT name FOREIGN KEY (AuthorId) REFERENCES Authors (Id) ON DELETE
            // CASCADE.
            writer.Write("CONSTRAINT " + Quote(addForeignKeyOperation.Name) + " FOREIGN KEY (");
            writer.Write(string.Join(", ", addForeignKeyOperation.SubsetColumns.Select(Quote)));
            writer.Write(") REFERENCES " + Name(addForeignKeyOperation.SupersetTableName) + " (");
            writer.Write(string.Join(", ", addForeignKeyOperation.SupersetColumns.Select(Quote)));
            writer.Write(")");
            // NoAction adds no clause, since NO ACTION is what SQL assumes when the clause is left
            // out.
            if (addForeignKeyOperation.DeleteAction != ReferentialAction.NoAction)
                writer.Write(" ON DELETE " + Generate(addForeignKeyOperation.DeleteAction));
            if (addForeignKeyOperation.UpdateAction != ReferentialAction.NoAction)
                writer.Write(" ON UPDATE " + Generate(addForeignKeyOperation.UpdateAction));
        }

        protected virtual void Generate(CreateIndexOperation createIndexOperation)
        {
            using (IndentedTextWriter writer = Writer())
            {
                writer.Write(createIndexOperation.IsUnique ? "CREATE UNIQUE INDEX " : "CREATE INDEX ");
                writer.Write(Quote(createIndexOperation.Name) + " ON " + Name(createIndexOperation.TableName) + " (");
                // OrderClause follows the quoted name with no separator between them, so any text
                // it returns must carry its own leading space.
                writer.Write(string.Join(", ", createIndexOperation.Columns.Select(x => Quote(x.ColumnName) + x.OrderClause)));
                writer.Write(")");
                Statement(writer);
            }
        }

        protected virtual void Generate(CreateSequenceOperation createSequenceOperation)
        {
            using (IndentedTextWriter writer = Writer())
            {
                // The base form creates only the named sequence, such as SEQ_Books_Id through
                // Quote, with no start value and no link to the column.
                writer.Write("CREATE SEQUENCE " + Quote(createSequenceOperation.Name));
                Statement(writer);
            }
        }

        protected virtual void Generate(DropTableOperation dropTableOperation)
        {
            using (IndentedTextWriter writer = Writer())
            {
                writer.Write("DROP TABLE " + Name(dropTableOperation.TableName));
                Statement(writer);
            }
        }

        protected virtual void Generate(DropIndexOperation dropIndexOperation)
        {
            using (IndentedTextWriter writer = Writer())
            {
                // The index name alone is written, with no table named.
                writer.Write("DROP INDEX " + Quote(dropIndexOperation.Name));
                Statement(writer);
            }
        }

        /// <summary>
        /// Where the version is kept differs from one database to another, so a generator that
        /// gets this operation writes it itself.
        /// </summary>
        protected virtual void Generate(UpdateVersionOperation updateVersionOperation)
        {
            throw new NotSupportedException(updateVersionOperation.GetType().Name);
        }

        #region Default values

        protected virtual string Generate(ReferentialAction action)
        {
            // The default branch covers NoAction and any other value, though WriteForeignKey never
            // passes NoAction here.
            switch (action)
            {
                case ReferentialAction.Cascade:
                    return "CASCADE";
                case ReferentialAction.SetNull:
                    return "SET NULL";
                case ReferentialAction.SetDefault:
                    return "SET DEFAULT";
                default:
                    return "NO ACTION";
            }
        }

        protected virtual string Generate(bool defaultValue)
        {
            return defaultValue ? "1" : "0";
        }

        protected virtual string Generate(string defaultValue)
        {
            // Doubling each quote keeps the literal from ending early.
            return "'" + defaultValue.Replace("'", "''") + "'";
        }

        protected virtual string Generate(DateTime defaultValue)
        {
            // Whole seconds are written and fractions are dropped; the invariant culture keeps the
            // digits and separators the same on every machine.
            return "'" + defaultValue.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
        }

        protected virtual string Generate(SqlExpression defaultValue)
        {
            // Written as raw SQL, unquoted, so a default can be an expression and not only a
            // literal.
            return defaultValue.Sql;
        }

        protected virtual string Generate(object defaultValue)
        {
            // Covers numbers and any other type; the invariant culture writes 1.5 with a dot
            // rather than a local comma.
            return string.Format(CultureInfo.InvariantCulture, "{0}", defaultValue);
        }

        #endregion

        protected static IndentedTextWriter Writer()
        {
            // Each statement gets its own writer, so no text carries over from one operation to
            // the next.
            return new IndentedTextWriter(new StringWriter(CultureInfo.InvariantCulture));
        }

        protected void Statement(IndentedTextWriter writer)
        {
            // All the buffered text becomes one statement, and nothing splits it on separators.
            Statement(new MigrationSqlStatement(writer.InnerWriter.ToString()));
        }

        protected void Statement(MigrationStatement statement)
        {
            // statements is null until Generate starts, so calling this outside generation throws
            // NullReferenceException.
            statements.Add(statement);
        }
    }
}
