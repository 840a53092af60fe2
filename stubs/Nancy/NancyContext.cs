// A working replacement for Nancy's NancyContext: one request, its response and its user.
using System;
using Nancy.Security;

namespace Nancy
{
    public class NancyContext : IDisposable
    {
        public Request Request { get; set; }

        public Response Response { get; set; }

        public IUserIdentity CurrentUser { get; set; }

        public void Dispose()
        {
        }
    }
}
