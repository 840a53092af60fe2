/*
 * Unmarks a book as a user's favourite. MarkAsRecord sets Favorite to false on the matching
 * History rows with one UPDATE and inserts nothing when no row exists, and CreateBookViewModel
 * clears the flag on both the model and the event args it returns.
 */
using System.ComponentModel.Composition;
using System.Linq;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Entities;
using Fb2Library.Models;

[Export(typeof(RemoveFromFavoritesCommand))]
internal sealed class RemoveFromFavoritesCommand : MarkBookCommandBase
{
    /// <summary>
    /// Clears the favourite mark of the user's History row; the read mark stays.
    /// </summary>
    protected override void MarkAsRecord(DbManager db, BookInfo book, int userID)
    {
        db.GetTable<History>()
            .Where(h => h.BookId == book.BookId && h.UserId == userID)
            .Set(h => h.Favorite, false)
            .Update();
    }

    protected override BookUpdateEventArgs CreateBookViewModel(BookViewModel model)
    {
        var vm = base.CreateBookViewModel(model);
        model.Favorite = false;
        vm.Favorite = false;
        return vm;
    }
}
