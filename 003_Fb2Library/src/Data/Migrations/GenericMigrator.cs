/*
 * Supplies the two hooks that AbstractMigrator needs. CreateGenerator hands the collected
 * operations to the factory. ExecuteStatements opens one DbManager on the provider's connection
 * string and runs each statement against it inside a single transaction. Because the generator
 * type is a parameter, each dialect needs only a factory for its own MigrationGenerator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using BLToolkit.Data;
using Fb2Library.Providers;

namespace Fb2Library.Data.Migrations
{
    /// <summary>
    /// A migrator over a connection provider, with the generator made by the given factory. All
    /// statements run in one transaction, so a failing one leaves the database as it was.
    /// </summary>
    public class GenericMigrator<TGenerator> : AbstractMigrator
        where TGenerator : MigrationGenerator
    {
        private readonly Func<IEnumerable<MigrationOperation>, TGenerator> generatorFactory;
        private readonly IConnectionProvider connectionProvider;

        public GenericMigrator(Func<IEnumerable<MigrationOperation>, TGenerator> generatorFactory,
                               IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations,
                               IHistoryRepository historyRepository,
                               IConnectionProvider connectionProvider)
            : base(migrations, historyRepository)
        {
            if (generatorFactory == null)
                throw new ArgumentNullException("generatorFactory");
            if (connectionProvider == null)
                throw new ArgumentNullException("connectionProvider");

            this.generatorFactory = generatorFactory;
            this.connectionProvider = connectionProvider;
        }

        protected override MigrationGenerator CreateGenerator(IEnumerable<MigrationOperation> operations)
        {
            // The factory gets the full list, with the history upgrade operations ahead of the
            // migrations' own operations.
            return generatorFactory(operations);
        }

        protected override void ExecuteStatements(IEnumerable<MigrationStatement> statements)
        {
            using (DbManager db = connectionProvider.CreateDbManager(connectionProvider.ConnectionString))
            {
                // Every statement gets the same db, so each one runs inside this transaction.
                using (IDbTransaction transaction = db.BeginTransaction())
                {
                    foreach (MigrationStatement statement in statements)
                        statement.Execute(db);

                    // This line is reached only if every Execute returned. An exception skips it,
                    // and the using blocks then dispose the transaction and the DbManager, in that
                    // order.
                    transaction.Commit();
                }
            }
        }
    }
}
