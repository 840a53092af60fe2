/*
 * An exported command that deletes the user's ToRead rows for a book and clears the ToRead flag on
 * both the model and the update event args.
 */
using System.ComponentModel.Composition;
using System.Linq;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Entities;
using Fb2Library.Models;

[Export(typeof(UnmarkToReadCommand))]
internal sealed class UnmarkToReadCommand : MarkBookCommandBase
{
    /// <summary>
    /// Takes the book out of the user's reading queue.
    /// </summary>
    protected override void MarkAsRecord(DbManager db, BookInfo book, int userID)
    {
        db.GetTable<ToRead>()
            .Where(t => t.BookId == book.BookId && t.UserId == userID)
            .Delete();
    }

    protected override BookUpdateEventArgs CreateBookViewModel(BookViewModel model)
    {
        var vm = base.CreateBookViewModel(model);
        // These are set after the base call, so they override whatever value the base produced.
        model.ToRead = false;
        vm.ToRead = false;
        return vm;
    }
}
