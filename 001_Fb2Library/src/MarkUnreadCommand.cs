using System.ComponentModel.Composition;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Entities;
using Fb2Library.Models;
using System.Linq;

[Export(typeof(MarkUnreadCommand))]
internal sealed class MarkUnreadCommand : MarkBookCommandBase
{
    /// <summary>
    /// Clears the read mark of the user's History row; a book with no row is unread already.
    /// </summary>
    protected override void MarkAsRecord(DbManager db, BookInfo book, int userID)
    {
        db.GetTable<History>()
            .Where(h => h.BookId == book.BookId && h.UserId == userID)
            .Set(h => h.Read, false)
            .Update();
    }

    protected override BookUpdateEventArgs CreateBookViewModel(BookViewModel model)
    {
        var vm = base.CreateBookViewModel(model);
        model.Readed = false;
        vm.Readed = false;
        return vm;
    }
}
