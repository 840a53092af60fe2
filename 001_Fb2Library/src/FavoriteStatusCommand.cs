/*
 * Toggles the favorite flag for a selection of BookViewModel items. EvaluateFavoriteState reports
 * whether the whole selection is already favorite. OnCanExecute requires a current user, meaning a
 * non-zero id and a non-null name, plus a non-empty collection with no group rows. OnExecute takes
 * its direction from the first book and hands the whole parameter to one of two injected commands.
 * The user provider and both commands arrive through MEF property imports, so they must be
 * composed before CanExecute or Execute runs.
 */
using System.Collections;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Fb2Library.Models;
using Fb2Library.Providers;

[Export(typeof(FavoriteStatusCommand))]
internal sealed class FavoriteStatusCommand : BookSelectionCommand
{
    private IUserInfoProvider userInfoProvider;
    private ICommand addBookToFavoritesCommand;
    private ICommand removeBookFromFavorites;

    [Import(typeof(IUserInfoProvider))]
    protected IUserInfoProvider UserInfoProvider
    {
        set
        {
            this.userInfoProvider = value;
        }
    }

    [Import(typeof(MarkBookReadCommand))]
    public ICommand AddBookToFavoritesCommand
    {
        set
        {
            this.addBookToFavoritesCommand = value;
        }
    }

    [Import(typeof(RemoveFromFavoritesCommand))]
    public ICommand RemoveBookFromFavorites
    {
        set
        {
            this.removeBookFromFavorites = value;
        }
    }

    public override bool? EvaluateFavoriteState(object parameter)
    {
        var books = parameter as ICollection;
        // Gives true only when every BookViewModel has the same flag and that flag is true. For
        // example, [true, true] gives true, [true, false] stops at the second item with false, and
        // [false, false] gives false.
        if (books != null && books.Count > 0)
        {
            bool? result = null;
            foreach (var item in books.OfType<BookViewModel>())
            {
                if (result == null)
                {
                    result = item.Favorite;
                }
                else if (result != item.Favorite)
                {
                    return false;
                }
            }

            // A collection with no BookViewModel items leaves result null, which becomes false, so
            // the method never returns null.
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
                // Any group row in the selection disables the command, even when the other rows
                // are books.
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
                // Only the first book decides the action. For a selection of [not favorite,
                // favorite], first is true, so the add command runs for the whole selection.
                first = !book.Favorite;
                break;
            }

            // first stays null when the collection holds no BookViewModel, and then neither
            // command runs.
            if (first != null)
            {
                if (first == true)
                {
                    this.addBookToFavoritesCommand.Execute(parameter);
                }
                else
                {
                    this.removeBookFromFavorites.Execute(parameter);
                }
            }
        }
    }
}
