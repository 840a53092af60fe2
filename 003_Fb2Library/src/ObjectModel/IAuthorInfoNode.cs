/*
 * An author's name parts and display name, a free-text info field, and lists of home pages and
 * e-mails; only Id can be set.
 */
using System.Collections.Generic;

namespace Fb2Library.ObjectModel
{
    public interface IAuthorInfoNode
    {
        string Id { get; set; }
        string FirstName { get; }
        string MiddleName { get; }
        string LastName { get; }
        string NickName { get; }
        string DisplayName { get; }
        IList<string> Homepage { get; }
        IList<string> Email { get; }
        string AuthorInfo { get; }
    }
}
