using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Commands;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Models;
using Fb2Library.Properties;

[Export(typeof(MarkBookReadCommand))]
internal sealed class MarkBookReadCommand : MarkBookCommandBase
{
    /// <summary>
    /// Upserts the user's History row as read and favourite and marks any ToRead row as read, all in
    /// one transaction.
    /// </summary>
    protected override void MarkAsRecord(DbManager db, BookInfo book, int userID)
    {
        using (var transaction = db.BeginTransaction())
        {
            // Check then insert under one transaction; two concurrent marks for the same book and
            // user can still both see no row.
            var q = from h in db.GetTable<History>() where h.BookId == book.BookId && h.UserId == userID select h;
            if (!q.Any())
            {
                //Если элемента не существует, то вставляем новый с отметкой
                //Реализация insert .. on duplicate update для Firebirdsql
                db.Into(db.GetTable<History>())
                    .Value(c => c.BookId, book.BookId)
                    .Value(c => c.UserId, userID)
                    .Value(c => c.Read, true)
                    .Value(c => c.Favorite, true)
                    .Value(c => c.DateRead, () => Sql.CurrentTimestamp)
                    .Insert();
            }
            else
            {
                // An existing row gets Read and Favorite set; DateRead keeps its earlier value,
                // unlike a new row.
                db.GetTable<History>()
                    .Where(h => h.BookId == book.BookId && h.UserId == userID)
                    .Set(h => h.Read, true)
                    .Set(h => h.Favorite, true)
                    .Update();
            }

            //Для книг на читалку просто отмечаем как прочитанную, чтобы скрыть из очереди
            db.GetTable<ToRead>()
                    .Where(h => h.BookId == book.BookId && h.UserId == userID)
                    .Set(h => h.Read, true)
                    .Update();

            transaction.Commit();
        }
    }

    /// <summary>
    /// Sets Readed and Favorite on both the source model and the returned args, so the view and
    /// event subscribers agree.
    /// </summary>
    protected override BookUpdateEventArgs CreateBookViewModel(BookViewModel model)
    {
        var vm = base.CreateBookViewModel(model);
        //Для отдельной книги устанавливаем признак прочитанной. Иначе она исчезнет из списка.
        model.Readed = true;

        //Преимущество Мой любимый. При отметке как прочитанного - устанавливаем
        model.Favorite = true;

        vm.Readed = true;
        vm.Favorite = true;
        return vm;
    }

}
