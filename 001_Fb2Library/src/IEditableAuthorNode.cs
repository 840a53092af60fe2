using System.Collections.Generic;
using Fb2Library.ObjectModel;

/// <summary>
/// An author node whose name parts can be set: the author page's view model, and the authors
/// written into a book's stored file.
/// </summary>
internal interface IEditableAuthorNode : IAuthorInfoNode
{
    new string FirstName { get; set; }
    new string MiddleName { get; set; }
    new string LastName { get; set; }
    new string NickName { get; set; }
}

/// <summary>
/// A copy of an author node that can be edited; what it holds goes into a book's author list.
/// </summary>
internal sealed class EditableAuthorNode : IEditableAuthorNode
{
    private readonly IList<string> homepage;
    private readonly IList<string> email;

    public EditableAuthorNode(IAuthorInfoNode author)
    {
        Id = author.Id;
        FirstName = author.FirstName;
        MiddleName = author.MiddleName;
        LastName = author.LastName;
        NickName = author.NickName;
        DisplayName = author.DisplayName;
        AuthorInfo = author.AuthorInfo;
        homepage = new List<string>(author.Homepage ?? new string[0]);
        email = new List<string>(author.Email ?? new string[0]);
    }

    public string Id { get; set; }
    public string FirstName { get; set; }
    public string MiddleName { get; set; }
    public string LastName { get; set; }
    public string NickName { get; set; }
    public string DisplayName { get; private set; }
    public string AuthorInfo { get; private set; }

    public IList<string> Homepage
    {
        get { return homepage; }
    }

    public IList<string> Email
    {
        get { return email; }
    }
}
