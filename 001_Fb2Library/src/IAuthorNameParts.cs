/// <summary>
/// A person's name split into its parts by an author-name parser.
/// </summary>
internal interface IAuthorNameParts
{
    string FirstName { get; }
    string MiddleName { get; }
    string LastName { get; }
    string NickName { get; }
    string Suffix { get; }
    string Prefix { get; }
}
