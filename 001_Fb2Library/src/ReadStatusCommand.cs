/*
 * Toggles the read flag for a selection of BookViewModel items. EvaluateReadState reports whether
 * every selected book is already marked read. OnCanExecute needs a current user (non-zero id and
 * non-null name) and a non-empty selection without group rows. OnExecute picks mark-read or
 * mark-unread from the first book and forwards the untouched parameter to the matching injected
 * command. All three dependencies are set by MEF imports and must be in place before the command
 * is queried or executed.
 */
using System.Collections;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Fb2Library.Models;
using Fb2Library.Providers;

[Export(typeof(ReadStatusCommand))]
internal sealed class ReadStatusCommand : BookSelectionCommand
{
    private IUserInfoProvider userInfoProvider;
    private ICommand markBookAsReadCommand;
    private ICommand markBookAsUnreadCommand;

    [Import(typeof(IUserInfoProvider))]
    protected IUserInfoProvider UserInfoProvider
    {
        set
        {
            this.userInfoProvider = value;
        }
    }

    [Import(typeof(MarkAsReadCommand))]
    protected ICommand MarkBookAsReadCommand
    {
        set
        {
            this.markBookAsReadCommand = value;
        }
    }

    [Import(typeof(MarkUnreadCommand))]
    protected ICommand MarkBookAsUnreadCommand
    {
        set
        {
            this.markBookAsUnreadCommand = value;
        }
    }

    public override bool? EvaluateReadState(object parameter)
    {
        var books = parameter as ICollection;
        // Gives true only when all BookViewModel items agree on Readed and it is true. For
        // example, [read, read] gives true, [read, unread] gives false at the second item, and
        // [unread, unread] gives false.
        if (books != null && books.Count > 0)
        {
            bool? result = null;
            foreach (var item in books.OfType<BookViewModel>())
            {
                if (result == null)
                {
                    result = item.Readed;
                }
                else if (result != item.Readed)
                {
                    return false;
                }
            }

            // A collection with no BookViewModel items leaves result null, and that maps to false
            // here.
            return result ?? false;
        }

        return false;
    }

    protected override bool OnCanExecute(object parameter)
    {
        if (this.userInfoProvider.CurrentUserId == 0 || this.userInfoProvider.CurrentUserName == null)
        {
            return false;
        }

        var books = parameter as ICollection;
        if (books != null)
        {
            if (books.Count > 0)
            {
                // A group row anywhere in the selection makes the command unavailable.
                if (books.OfType<BookViewModel>().Any(a => a.IsGroup))
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        return false;
    }

    protected override void OnExecute(object parameter)
    {
        var books = parameter as ICollection;
        if (books != null && books.Count > 0)
        {
            bool? first = null;
            foreach (var book in books.OfType<BookViewModel>())
            {
                // The first book's flag alone sets the direction. If it is unread, every selected
                // book is passed to the mark-read command, including books that are already read.
                first = !book.Readed;
                break;
            }

            // first stays null if no item is a BookViewModel, so nothing is executed.
            if (first != null)
            {
                if (first == true)
                {
                    this.markBookAsReadCommand.Execute(parameter);
                }
                else
                {
                    this.markBookAsUnreadCommand.Execute(parameter);
                }
            }
        }
    }
}
