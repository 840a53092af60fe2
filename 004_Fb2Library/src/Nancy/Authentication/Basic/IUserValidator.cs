/*
 * Checks a username and password and returns a user identity.
 */
using Nancy.Security;

namespace Nancy.Authentication.Basic
{
    public interface IUserValidator
    {
        IUserIdentity Validate(string username, string password);
    }
}
