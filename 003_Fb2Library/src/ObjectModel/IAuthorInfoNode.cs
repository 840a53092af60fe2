namespace Fb2Library.ObjectModel
{
    public interface IAuthorInfoNode
    {
        string Id { get; }
        string FirstName { get; }
        string MiddleName { get; }
        string LastName { get; }
        string NickName { get; }
        string DisplayName { get; }
    }
}
