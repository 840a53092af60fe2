/*
 * Inserts one SequenceInfo row whose SequenceId and SequenceName come from this command's Id and
 * Name, through a static delegate; the context argument is never read.
 */
using System;
using BLToolkit.Data;
using Fb2Library.Entities;
using BLToolkit.Data.Linq;
using Fb2Library.Import;

internal sealed class BatchImportCommand : ImportSequenceCommandBase
{
	public override void Execute(DbManager db, BatchImportContext context)
	{
		query(db, this);
	}

	private static readonly Func<DbManager, BatchImportCommand, int> query =
		(db, command) => db.GetTable<Fb2Library.Entities.SequenceInfo>().Insert(() => new Fb2Library.Entities.SequenceInfo { SequenceId = command.Id, SequenceName = command.Name });
}
