using System.ComponentModel.Composition;
using System.Linq;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Entities;
using Fb2Library.Models;

[Export(typeof(MarkToReadCommand))]
internal sealed class MarkToReadCommand : MarkBookCommandBase
{
    /// <summary>
    /// Puts the book in the user's reading queue: a new ToRead row, or the old one (marked read
    /// when the book was read from the queue) queued again.
    /// </summary>
    protected override void MarkAsRecord(DbManager db, BookInfo book, int userID)
    {
        using (var transaction = db.BeginTransaction())
        {
            if (!db.GetTable<ToRead>().Where(t => t.BookId == book.BookId && t.UserId == userID).Any())
            {
                db.Into(db.GetTable<ToRead>())
                    .Value(t => t.BookId, book.BookId)
                    .Value(t => t.UserId, userID)
                    .Value(t => t.Read, false)
                    .Value(t => t.Date, () => Sql.CurrentTimestamp)
                    .Insert();
            }
            else
            {
                db.GetTable<ToRead>()
                    .Where(t => t.BookId == book.BookId && t.UserId == userID)
                    .Set(t => t.Read, false)
                    .Set(t => t.Date, () => Sql.CurrentTimestamp)
                    .Update();
            }

            transaction.Commit();
        }
    }

    protected override BookUpdateEventArgs CreateBookViewModel(BookViewModel model)
    {
        var vm = base.CreateBookViewModel(model);
        model.ToRead = true;
        vm.ToRead = true;
        return vm;
    }
}
