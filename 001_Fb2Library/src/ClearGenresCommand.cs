/*
 * Deletes every GenreInfo row from the database during a batch import; the context is not used.
 */
using BLToolkit.Data;
using BLToolkit.Data.Linq;

using Fb2Library.Entities;
using Fb2Library.Import;

internal sealed class ClearGenresCommand : ClearGenresCommandBase {
  #region Методы

  public override void Execute(DbManager db, BatchImportContext context) {
    db.GetTable<GenreInfo>()
      .Delete();
  }

  #endregion Методы
}
