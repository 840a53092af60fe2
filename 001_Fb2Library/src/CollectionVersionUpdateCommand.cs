/*
 * Import command that sets Version on every CollectionInfo row whose DatabaseId equals the id
 * given at construction.
 */
using System;
using System.Linq;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Entities;
using Fb2Library.Import;

internal sealed class CollectionVersionUpdateCommand : AbstractImportCommand {
	private readonly string _DatabaseId;
	private readonly string _Version;

	public CollectionVersionUpdateCommand(string databaseId, string version)
	{
		_DatabaseId = databaseId;
		_Version = version;
	}

	public string DatabaseId
	{
		get { return _DatabaseId; }
	}

	public string Version
	{
		get { return _Version; }
	}

	public override void Execute(DbManager dbManager, BatchImportContext context)
	{
		// Runs as a single UPDATE with a WHERE clause rather than loading rows. When no row
		// matches, the table is left unchanged.
		dbManager.GetTable<CollectionInfo>().Where(c => c.DatabaseId == _DatabaseId).Set(c => c.Version, () => _Version).Update();
	}
}
