// A working replacement for Nancy.Security.IUserIdentity: the authenticated user of a request.
using System.Collections.Generic;

namespace Nancy.Security
{
    public interface IUserIdentity
    {
        string UserName { get; set; }

        IEnumerable<string> Claims { get; set; }
    }
}
