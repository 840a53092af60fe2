using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace Fb2Library.Data.Migrations
{
    /// <summary>
    /// Brings a database up to the newest migration: the history says which migrations are
    /// pending, their recorded operations go through the database's generator, and the statements
    /// run in one go.
    /// </summary>
    public abstract class AbstractMigrator
    {
        private readonly IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations;
        private readonly IHistoryRepository historyRepository;

        protected AbstractMigrator(IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations, IHistoryRepository historyRepository)
        {
            if (migrations == null)
                throw new ArgumentNullException("migrations");
            if (historyRepository == null)
                throw new ArgumentNullException("historyRepository");

            this.migrations = migrations;
            this.historyRepository = historyRepository;
        }

        /// <summary>
        /// Pending migrations in version order. An initial migration builds the schema up to its
        /// InitialRevision at once, so when it is pending the migrations it covers are not.
        /// </summary>
        public IEnumerable<IMigrationMetadata> GetPendingMigrations()
        {
            List<IMigrationMetadata> pending = historyRepository.GetPendingMigrations(migrations.Select(x => x.Metadata))
                .OrderBy(x => x.Version)
                .ToList();

            IMigrationMetadata initial = pending.LastOrDefault(x => x.IsInitial);
            if (initial != null)
                pending.RemoveAll(x => x != initial && x.Version <= initial.InitialRevision);

            return pending;
        }

        /// <summary>
        /// Each migration's operations are followed by the version it reaches, so the recorded
        /// version moves with the schema.
        /// </summary>
        public void Upgrade()
        {
            var operations = new List<MigrationOperation>(historyRepository.GetUpgradeOperations());

            foreach (IMigrationMetadata metadata in GetPendingMigrations())
            {
                ExportFactory<Migration, IMigrationMetadata> factory = migrations.First(x => x.Metadata == metadata);
                using (ExportLifetimeContext<Migration> export = factory.CreateExport())
                {
                    export.Value.Up();
                    operations.AddRange(export.Value.Operations);
                }
                operations.Add(historyRepository.UpdateVersion(metadata.IsInitial ? metadata.InitialRevision : metadata.Version));
            }

            ExecuteStatements(CreateGenerator(operations).Generate());
        }

        protected abstract MigrationGenerator CreateGenerator(IEnumerable<MigrationOperation> operations);

        protected abstract void ExecuteStatements(IEnumerable<MigrationStatement> statements);
    }
}
