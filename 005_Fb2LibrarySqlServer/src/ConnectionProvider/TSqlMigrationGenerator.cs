/*
 * Turns migration operations into T-SQL text for SQL Server. BuildColumnType maps each SqlType to
 * a column type, and the CreateTableOperation overload builds one column definition from it.
 * Column generation also edits shared state: it removes the consumed sequence operation from
 * MigrationOperations and trims the table's primary-key operation, so what is emitted later
 * depends on columns processed before. Version updates, index creation and raw SQL each get their
 * own overload, and every other operation falls through to the base generator.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BLToolkit.Data;
using Fb2Library.Data.Migrations;

namespace Fb2Library.SqlServer.ConnectionProvider
{
	class TSqlMigrationGenerator : MigrationSqlGenerator
	{
		private const int DefaultNumericPrecision = 18;
		private const int DefaultMaxLength = 128;
		private const byte DefaultScale = 0;

		public TSqlMigrationGenerator(IEnumerable<MigrationOperation> operations)
			: base(operations)
		{
		}

		/// <summary>
		/// Names are returned unchanged, so table names are written without brackets while column
		/// and index names go through Quote.
		/// </summary>
		protected override string Name(string name)
		{
			return name;
		}

		/// <summary>
		/// Example: Quote("Title") gives "[Title]".
		/// </summary>
		protected override string Quote(string value)
		{
			return "[" + value + "]";
		}

		protected override void BuildColumnType(TextWriter writer, ColumnModel column)
		{
			switch (column.Type)
			{
				case SqlType.Guid:
					writer.Write("uniqueidentifier");
					break;
				case SqlType.SByte:
					writer.Write("tinyint");
					break;
				case SqlType.Short:
					writer.Write("smallint");
					break;
				case SqlType.Int:
					writer.Write("int");
					break;
				case SqlType.Long:
					writer.Write("bigint");
					break;
				case SqlType.Single:
					writer.Write("real");
					break;
				case SqlType.Double:
					writer.Write("float");
					break;
				// Precision 10 with no scale writes "decimal(10,0)"; with no precision only
				// "decimal" is written.
				case SqlType.Decimal:
					writer.Write("decimal");
					if (column.Precision != null)
					{
						writer.Write("({0},{1})", column.Precision, column.Scale ?? DefaultScale);
					}
					break;
				case SqlType.Currency:
					writer.Write("money");
					break;
				case SqlType.Boolean:
					writer.Write("bit");
					break;
				case SqlType.FixedLengthAnsiString:
				case SqlType.AnsiStringMax:
				case SqlType.AnsiString:
				case SqlType.FixedLengthString:
				case SqlType.StringMax:
				case SqlType.String:
					// These six types share one path: the Unicode ones get an "n" prefix, the
					// fixed-length ones use char and the rest varchar, then a length. For example
					// String with MaxLength 200 gives "nvarchar(200)", StringMax without length
					// gives "nvarchar(max)", FixedLengthAnsiString without length gives
					// "char(128)".
					if (column.Type == SqlType.String || column.Type == SqlType.FixedLengthString
						|| column.Type == SqlType.StringMax)
					{
						writer.Write("n");
					}

					if (column.Type == SqlType.FixedLengthAnsiString
						|| column.Type == SqlType.FixedLengthString)
					{
						writer.Write("char(");
					}
					else
					{
						writer.Write("var");
						writer.Write("char(");
					}

					if (column.MaxLength != null)
					{
						writer.Write(column.MaxLength);
					}
					else if ((column.Type == SqlType.StringMax) || (column.Type == SqlType.AnsiStringMax))
					{
						writer.Write("max");
					}
					else
					{
						writer.Write(TSqlMigrationGenerator.DefaultMaxLength);
					}

					writer.Write(")");
					// A collation is appended only when one is set.
					if (!string.IsNullOrEmpty(column.Collate))
					{
						writer.Write(" COLLATE " + column.Collate);
					}
					break;

				case SqlType.StringFixedMax:
					writer.Write("varchar(max)");
					if (!string.IsNullOrEmpty(column.Collate))
					{
						writer.Write(" COLLATE " + column.Collate);
					}
					break;
				case SqlType.NStringFixedMax:
					writer.Write("nvarchar(max)");
					if (!string.IsNullOrEmpty(column.Collate))
					{
						writer.Write(" COLLATE " + column.Collate);
					}
					break;
				case SqlType.Xml:
					writer.Write("xml");
					break;
				case SqlType.Date:
					writer.Write("date");
					break;
				case SqlType.Time:
					writer.Write("time");
					break;
				case SqlType.DateTime2:
					writer.Write("datetime2");
					break;
				case SqlType.RowVersion:
					writer.Write("timestamp");
					break;
				case SqlType.DateTimeOffset:
					writer.Write("datetimeoffset");
					break;
				case SqlType.Binary:
					// Without a MaxLength this writes "binary(128)".
					writer.Write("binary(");

					if (column.MaxLength != null)
					{
						writer.Write(column.MaxLength);
					}
					else if (column.Type == SqlType.FixedLengthBinaryMax)
					{
						writer.Write("max");
					}
					else
					{
						writer.Write(TSqlMigrationGenerator.DefaultMaxLength);
					}

					writer.Write(")");
					break;
				case SqlType.FixedLengthBinaryMax:
					// Without a MaxLength this writes "varbinary(max)".
					writer.Write("varbinary(");

					if (column.MaxLength != null)
					{
						writer.Write(column.MaxLength);
					}
					else if (column.Type == SqlType.FixedLengthBinaryMax)
					{
						writer.Write("max");
					}
					else
					{
						writer.Write(TSqlMigrationGenerator.DefaultMaxLength);
					}

					writer.Write(")");
					break;
				case SqlType.Plain:
					writer.Write(column.Sql);
					break;
				// Any SqlType not listed above throws ArgumentOutOfRangeException.
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Writes the column name, its type, then PRIMARY KEY and IDENTITY, any custom options, NOT
		/// NULL and DEFAULT, in that order. A primary key is made inline only when it has exactly
		/// one column; multi-column keys are left on the operation. An inline key column also skips
		/// the NOT NULL clause.
		/// </summary>
		protected override void Generate(CreateTableOperation operation, ColumnModel column, IndentedTextWriter writer)
		{
			writer.Write(Quote(column.Name));
			writer.Write(" ");
			BuildColumnType(writer, column);

			bool generateNull = column.IsNullable;
			if (operation.PrimaryKey != null)
			{
				AddPrimaryKeyOperation pkOp = operation.PrimaryKey;
				if (pkOp.Columns.Count == 1)
				{
					string columnName = pkOp.Columns.FirstOrDefault(x => x == column.Name);
					if (columnName != null)
					{
						writer.Write(" PRIMARY KEY");

						// A sequence operation for this table and column becomes IDENTITY and is
						// removed from MigrationOperations.
						CreateSequenceOperation idOp = MigrationOperations.OfType<CreateSequenceOperation>().FirstOrDefault(x => x.TableName == operation.TableName && x.ColumnName == column.Name);
						if (idOp != null)
						{
							writer.Write(" IDENTITY");
							MigrationOperations.Remove(idOp);
						}

						// The key column is removed and the operation's PrimaryKey is cleared once
						// no columns remain.
						pkOp.Columns.Remove(column.Name);
						if (pkOp.Columns.Count == 0)
						{
							operation.PrimaryKey = null;
						}

						generateNull = true;
					}
				}
			}

			if (column.HasOptions)
			{
				foreach (string columnOption in column.ColumnOptions)
				{
					writer.Write(" ");
					writer.Write(columnOption);
				}
			}

			if (!generateNull)
			{
				writer.Write(" NOT NULL");
			}

			if (column.DefaultValue != null)
			{
				writer.Write(" DEFAULT ");
				// The dynamic cast picks the Generate overload by the default value's runtime
				// type.
				writer.Write(Generate((dynamic)column.DefaultValue));
			}
		}

		protected override void Generate(UpdateVersionOperation operation)
		{
			using (IndentedTextWriter writer = MigrationSqlGenerator.Writer())
			{
				// Upserts the single SCHEMAINFO row keyed by the fixed prefix: with Version 7 an
				// existing row gets Version 7, otherwise the row (prefix, 7) is inserted.
				writer.WriteLine("MERGE SCHEMAINFO AS Target");
				writer.WriteLine("USING (SELECT 'FBL', {0}) AS Source (Prefix, Version)", operation.Version);
				writer.WriteLine("ON (target.Prefix = source.Prefix)");
				writer.WriteLine("WHEN MATCHED THEN UPDATE SET Version = source.Version");
				writer.WriteLine("WHEN NOT MATCHED THEN INSERT (Prefix, Version) VALUES (source.Prefix, source.Version);");
				Statement(writer);
			}
		}

		protected override void Generate(CreateIndexOperation operation)
		{
			using (IndentedTextWriter writer = MigrationSqlGenerator.Writer())
			{
				writer.Write("CREATE ");
				if (operation.IsUnique)
				{
					writer.Write("UNIQUE ");
				}
				writer.Write("INDEX ");
				writer.Write(Quote(operation.Name));
				writer.Write(" ON ");
				writer.Write(Name(operation.TableName));
				writer.Write("(");
				// Each column's OrderClause is appended straight after its quoted name with no
				// separator.
				writer.Write(string.Join(", ", operation.Columns.Select(x => string.Format("{0}{1}", Quote(x.ColumnName), x.OrderClause))));
				writer.Write(")");
				if (operation.IsUnique)
				{
					// A unique index is filtered to rows where every indexed column is non-null.
					// For columns A and B this gives "WHERE ([A] IS NOT NULL AND [B] IS NOT
					// NULL)", so rows with a null in any indexed column are not checked for
					// uniqueness.
					writer.Write(" WHERE (");
					writer.Write(string.Join(" AND ", operation.Columns.Select(x => string.Format("{0} IS NOT NULL", Quote(x.ColumnName)))));
					writer.Write(")");
				}

				Statement(writer);
			}
		}

		protected override void Generate(MigrationOperation operation)
		{
			// Raw SQL from an ExecuteSqlOperation is emitted as one statement.
			var executeSqlOperation = operation as ExecuteSqlOperation;
			if (executeSqlOperation != null)
			{
				using (IndentedTextWriter writer = MigrationSqlGenerator.Writer())
				{
					writer.Write(executeSqlOperation.Sql);
					Statement(writer);
				}
			}
			else
			{
				base.Generate(operation);
			}
		}
	}
}
