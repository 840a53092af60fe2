/*
 * Toggles the to-read mark for a selection of BookViewModel items. EvaluateToReadState says
 * whether the whole selection is already marked to-read. OnCanExecute requires a current user,
 * with a non-zero id and a non-null name, and a non-empty selection that contains no group rows.
 * OnExecute reads the first book's flag and passes the whole parameter to either the mark or the
 * unmark command. These collaborators come from MEF property imports and must be composed before
 * use.
 */
using System.Collections;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Fb2Library.Models;
using Fb2Library.Providers;

[Export(typeof(ToReadStatusCommand))]
internal sealed class ToReadStatusCommand : BookSelectionCommand
{
    private IUserInfoProvider userInfoProvider;
    private ICommand markBookToReadCommand;
    private ICommand unmarkBookToReadCommand;

    [Import(typeof(IUserInfoProvider))]
    protected IUserInfoProvider UserInfoProvider
    {
        set
        {
            this.userInfoProvider = value;
        }
    }

    [Import(typeof(MarkToReadCommand))]
    protected ICommand MarkBookToReadCommand
    {
        set
        {
            this.markBookToReadCommand = value;
        }
    }

    [Import(typeof(UnmarkToReadCommand))]
    protected ICommand UnmarkBookToReadCommand
    {
        set
        {
            this.unmarkBookToReadCommand = value;
        }
    }

    public override bool? EvaluateToReadState(object parameter)
    {
        var books = parameter as ICollection;
        // Returns true only when every BookViewModel agrees that ToRead is true. For example,
        // [true, true] gives true, while [true, false] returns false as soon as the second item
        // differs.
        if (books != null && books.Count > 0)
        {
            bool? result = null;
            foreach (var item in books.OfType<BookViewModel>())
            {
                if (result == null)
                {
                    result = item.ToRead;
                }
                else if (result != item.ToRead)
                {
                    return false;
                }
            }

            // With no BookViewModel items, result is still null and becomes false.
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

        var items = parameter as ICollection;
        if (items != null)
        {
            if (items.Count > 0)
            {
                // Group rows block the command for the entire selection.
                if (items.OfType<BookViewModel>().Any(a => a.IsGroup))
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
                // The first book decides the action. If it is not marked, all items are sent to
                // the mark command, even ones that are already marked.
                first = !book.ToRead;
                break;
            }

            // No BookViewModel in the collection leaves first null, so no command runs.
            if (first != null)
            {
                if (first == true)
                {
                    this.markBookToReadCommand.Execute(parameter);
                }
                else
                {
                    this.unmarkBookToReadCommand.Execute(parameter);
                }
            }
        }
    }
}
