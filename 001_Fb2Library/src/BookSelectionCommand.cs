using Fb2Library.Commands;

/// <summary>
/// Base for the book list's toggle commands: each works on the selected books and says, for its
/// own mark, whether the whole selection carries it (null where the command keeps no such mark).
/// </summary>
internal abstract class BookSelectionCommand : LibraryCommand
{
    public virtual bool? EvaluateReadState(object parameter)
    {
        return null;
    }

    public virtual bool? EvaluateToReadState(object parameter)
    {
        return null;
    }

    public virtual bool? EvaluateFavoriteState(object parameter)
    {
        return null;
    }
}
