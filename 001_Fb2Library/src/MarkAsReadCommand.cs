/*
 * Marks a book as read for one user in the database and mirrors that on its view model. Inside one
 * transaction it creates or updates the user's history row with the read flag and current
 * timestamp, then flags any matching to-read entry as read. The commit is the last step, so a
 * failure before it commits neither change.
 */
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;

[PartCreationPolicy(CreationPolicy.Shared), Export(typeof(MarkAsReadCommand))]
internal sealed class MarkAsReadCommand : MarkBookCommandBase
{
  protected override void MarkAsRecord(DbManager dbm, Fb2Library.Entities.BookInfo book, int userId)
  {
    using (var dbmtran = dbm.BeginTransaction())
    {
      // This existence check chooses update over insert, so marking the same book again updates
      // its row instead of adding one.
      if ((from bh in dbm.GetTable<Fb2Library.Entities.History>()
           where bh.BookId == book.BookId && bh.UserId == userId
           select bh).Any())
      {
        dbm.GetTable<Fb2Library.Entities.History>().Where(bh => bh.BookId == book.BookId && bh.UserId == userId).Set(bh => bh.Read, true).Set(bh => bh.DateRead, () => Sql.CurrentTimestamp).Update();
      }
      else
      {
        dbm.Into(dbm.GetTable<Fb2Library.Entities.History>()).Value(bh => bh.BookId, book.BookId).Value(bh => bh.UserId, userId).Value(bh => bh.Read, true).Value(bh => bh.DateRead, () => Sql.CurrentTimestamp).Insert();
      }
      dbm.GetTable<Fb2Library.Entities.ToRead>().Where(atr => atr.BookId == book.BookId && atr.UserId == userId).Set(atr => atr.Read, true).Update();

      dbmtran.Commit();
    }
  }

  protected override BookUpdateEventArgs CreateBookViewModel(Fb2Library.Models.BookViewModel model)
  {
    var result = base.CreateBookViewModel(model);
    // Both the passed model and the returned event arguments show the book as read and no longer
    // to-read.
    model.Readed = true;
    model.ToRead = false;
    result.Readed = true;
    result.ToRead = false;
    return result;
  }
}
