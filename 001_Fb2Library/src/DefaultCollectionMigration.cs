/*
 * A Firebird migration that copies the current database's configured collection into the
 * Collections table. Up only queues an ActionOperation. When that operation runs,
 * AddDefaultCollection reads the first DatabaseId from DatabaseInfo, finds the matching entry in a
 * configuration section, inserts one CollectionInfo row built from it and then saves the
 * configuration. Down is empty, so this class never removes the row.
 */
using System;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Linq;

using BLToolkit.Data;
using BLToolkit.Data.Linq;

using Fb2Library.Config;
using Fb2Library.Data.Migrations;
using Fb2Library.Entities;

[MigrationExport("Firebird", 20130213)]
internal sealed class DefaultCollectionMigration : Migration
{
    private readonly IConfigManager configManager;

    [ImportingConstructor]
    public DefaultCollectionMigration(IConfigManager configManager)
    {
        this.configManager = configManager;
    }

    public override void Up()
    {
        AddOperation(new ActionOperation(new Action<DbManager>(AddDefaultCollection)));
    }

    public override void Down()
    {
    }

    private void AddDefaultCollection(DbManager db)
    {
        string databaseId = db.GetTable<DatabaseInfo>()
            .Select(info => info.DatabaseId)
            .FirstOrDefault();

        // FirstOrDefault gives null for an empty DatabaseInfo table, so a database without that
        // row gets no collection.
        if (string.IsNullOrEmpty(databaseId))
            return;

        // A ConfigurationException from reading the section or from saving is swallowed, so the
        // action ends without raising it.
        try
        {
            DatabaseConfigSection section = configManager.GetConfigSection<DatabaseConfigSection>(StringTable.ejy(2004206219));
            DatabaseConfigElement database = section.Databases[databaseId];

            if (database == null)
                return;

            db.GetTable<CollectionInfo>().Insert(() => new CollectionInfo
            {
                DatabaseId = database.Id,
                CollectionId = database.CollectionId,
                UpdateUrl = database.UpdateUri,
                Version = database.Version
            });

            configManager.SaveChanges();
        }
        catch (ConfigurationException)
        {
        }
    }
}
