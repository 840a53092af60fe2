/*
 * Wraps one raw SQL statement as a migration operation. The constructor rejects null or empty text
 * with an ArgumentException that names the sql parameter.
 */
namespace Fb2Library.SqlServer.ConnectionProvider {
    using System;
    using Fb2Library.Data.Migrations;

    internal class ExecuteSqlOperation : MigrationOperation {
        private readonly string sql;

        public ExecuteSqlOperation(string sql) {
            if (string.IsNullOrEmpty(sql)) {
                throw new ArgumentException("", "sql");
            }

            this.sql = sql;
        }

        public string Sql {
            get { return this.sql; }
        }
    }
}
