using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using BLToolkit.Data;
using BLToolkit.Data.DataProvider;
using Fb2Library.Data;
using Fb2Library.Data.Migrations;
using Fb2Library.Entities;
using Microsoft.CSharp.RuntimeBinder;
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Isql;
using Xunit;

namespace Fb2Library.Tests
{
    /// <summary>
    /// Library databases. LegacyDatabaseFactory and ArchiveDatabaseFactory can't be built yet (see README), so these
    /// run the pieces they join: the Firebird schema script the factory loads, the Firebird migrations through
    /// MigrationPlan, and the SQLite migrations through CustomMigrationSqlGenerator.
    /// </summary>
    public class LibraryDatabaseTests
    {
        private const string FirebirdData = "/var/lib/firebird/3.0/data/";

        private static string FirebirdConnectionString(string file)
        {
            return new FbConnectionStringBuilder
            {
                DataSource = "127.0.0.1",
                Database = file,
                UserID = "SYSDBA",
                Password = "masterkey",
                Dialect = 3,
                Charset = "UTF8",
                Pooling = false
            }.ToString();
        }

        /// <summary>The steps of LegacyDatabaseFactory.CreateDatabase for schema 1.2.1, on the server.</summary>
        private static void CreateFirebirdLibrary(string connectionString, string databaseId)
        {
            FbConnection.CreateDatabase(connectionString, 8192, true, true);
            string text;
            using (Stream resource = typeof(MigrationPlan).Assembly.GetManifestResourceStream("Fb2Library.sql.fbSchema_v1_2.sql.gz"))
            using (var gzipStream = new GZipStream(resource, CompressionMode.Decompress))
            using (var reader = new StreamReader(gzipStream, Encoding.GetEncoding("windows-1251")))
                text = reader.ReadToEnd();
            var script = new FbScript(text);
            script.Parse();
            using (var conn = new FbConnection(connectionString))
            {
                conn.Open();
                var execution = new FbBatchExecution(conn);
                execution.AppendSqlStatements(script);
                execution.Execute(true);
            }
            using (var conn = new FbConnection(connectionString))
            using (FbCommand cmd = conn.CreateCommand())
            {
                conn.Open();
                cmd.CommandText = "INSERT INTO DbHeader (WorkMode, MountPoint, NamingPattern, DatabaseId, SchemaVersion) VALUES (@version, @mode, @mount, @namingPattern, @id)";
                cmd.Parameters.Add("@id", FbDbType.VarChar, 15).Value = "1.2.1";
                cmd.Parameters.Add("@version", FbDbType.Integer).Value = 1;
                cmd.Parameters.Add("@mode", FbDbType.VarChar, 4096).Value = "/books";
                cmd.Parameters.Add("@mount", FbDbType.VarChar, 252).Value = "{Author}/{Title}";
                cmd.Parameters.Add("@namingPattern", FbDbType.VarChar, 40).Value = databaseId;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>As GenericMigrator runs them: all in one transaction.</summary>
        private static void Run(DbManager db, IEnumerable<MigrationStatement> statements)
        {
            using (IDbTransaction transaction = db.BeginTransaction())
            {
                foreach (MigrationStatement statement in statements)
                    statement.Execute(db);
                transaction.Commit();
            }
        }

        [Fact]
        public void FirebirdLibraryFromTheSchemaScriptReadsItsInfoAndTakesTheFirebirdMigration()
        {
            string file = FirebirdData + "fb2library-test-" + Guid.NewGuid().ToString("N") + ".fdb";
            string connectionString = FirebirdConnectionString(file);
            string databaseId = Guid.NewGuid().ToString();
            try
            {
                CreateFirebirdLibrary(connectionString, databaseId);

                using (var db = new DbManager(new FdpDataProvider(), connectionString))
                {
                    DatabaseInfo info = db.GetTable<DatabaseInfo>().First();
                    Assert.Equal(databaseId, info.DatabaseId);
                    Assert.Equal("1.2.1", info.Version);
                    Assert.Equal("/books", info.MountPoint);
                    Assert.Equal("{Author}/{Title}", info.NamingPattern);
                    Assert.Equal(1, info.WorkMode);
                    Assert.Empty(db.GetTable<SchemaInfo>().ToList());

                    // 20130212 as the migrator runs it: its operations, then the version it reaches.
                    Migration migration = new FirebirdInitialSchema();
                    migration.Up();
                    var operations = new List<MigrationOperation>(migration.Operations) { new UpdateVersionOperation(20130212) };
                    Run(db, new MigrationPlan(operations).Generate());

                    Assert.Equal(20130212, db.GetTable<SchemaInfo>().Single(x => x.Prefix == MigrationHistoryRepository2.Prefix).Version);
                    db.SetCommand("INSERT INTO DPoint (DOWN, UP, TXT, FORMAT, PID) VALUES (@down, @up, @txt, @format, @pid)",
                        db.Parameter("@down", "a"), db.Parameter("@up", "b"), db.Parameter("@txt", "text"), db.Parameter("@format", "fb2"), db.Parameter("@pid", 7)).ExecuteNonQuery();
                    Assert.Equal(7, db.SetCommand("SELECT PID FROM DPoint WHERE DOWN = @down", db.Parameter("@down", "a")).ExecuteScalar<int>());

                    // The user row MainWindow.AuthenticateUser looks up by name and whose password it compares.
                    db.SetCommand("INSERT INTO USERS (UserName, UserPass, HasPassword, IsOwner) VALUES (@name, @pass, 1, 1)",
                        db.Parameter("@name", "reader"), db.Parameter("@pass", "secret")).ExecuteNonQuery();
                    UserInfo user = db.GetTable<UserInfo>().FirstOrDefault(ui => ui.UserName == "reader");
                    Assert.True(user.UserId > 0);
                    Assert.True(user.HasPassword);
                    Assert.True(user.IsOwner);
                    Assert.Equal("secret", user.UserPass);
                }
            }
            finally
            {
                FbConnection.DropDatabase(connectionString);
            }
        }

        [Fact]
        public void ConnectionSettingsFileKeepsThePasswordProtected()
        {
            var serializer = new XmlSerializer(typeof(ConnectionSettings));
            var writer = new StringWriter();
            serializer.Serialize(writer, new ConnectionSettings { ServerName = "127.0.0.1", Database = "library.fdb", Username = "SYSDBA", PlainTextPassword = "masterkey" });

            Assert.DoesNotContain("masterkey", writer.ToString());
            var settings = (ConnectionSettings)serializer.Deserialize(new StringReader(writer.ToString()));
            Assert.Equal("127.0.0.1", settings.ServerName);
            Assert.Equal("masterkey", settings.PlainTextPassword);
            Assert.True(settings.HasCredentials);

            settings.Password = Convert.ToBase64String(new byte[32]);
            Assert.Null(settings.PlainTextPassword);
        }

        [Fact]
        public void SqliteInitialMigrationStopsAtAHiddenMethodName()
        {
            Migration migration = new InitialSchemaMigration();
            migration.Up();
            var generator = new CustomMigrationSqlGenerator(migration.Operations);

            // The generator writes a column's default value through a dynamic call whose method name is a hidden
            // string, so the first column with a default can't be written and Generate returns no statement at
            // all: ArchiveDatabaseFactory.CreateDatabase stops here, before the file has a table.
            var error = Assert.Throws<RuntimeBinderException>(() => generator.Generate().ToList());
            Assert.Contains(StringTable.ejy(2004219592), error.Message);
        }
    }
}
