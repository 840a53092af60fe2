/// <summary>
/// How a book of a content type is opened: not at all, in the program's reader, through the shell
/// verb, or through a user menu command.
/// </summary>
public enum MimeTypeOpenAction
{
    None,
    OpenInInternalViewer,
    OpenUsingShellExecute,
    OpenUsingUserCommand
}
