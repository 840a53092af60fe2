/*
 * Empties the genre group data during a batch import: link rows in genre_to_genre_group are
 * deleted first, then every GenreGroup row, so no link is left pointing at a removed group.
 */
using System.Security.Cryptography;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Entities;
using Fb2Library.Import;

internal sealed class ClearGenreGroupTableCommand : ClearGenreGroupCommandBase
{
	public override void Execute(DbManager dbManager, BatchImportContext context)
	{
		dbManager
			.SetCommand("DELETE FROM genre_to_genre_group")
			.ExecuteNonQuery();

		dbManager
			.GetTable<GenreGroup>()
			.Delete();
	}
}
