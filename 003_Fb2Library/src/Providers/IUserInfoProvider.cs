/*
 * Gives the current user's id, name, authorization, ownership and editing rights.
 */
namespace Fb2Library.Providers
{
	public interface IUserInfoProvider
	{
		int CurrentUserId { get; }
		string CurrentUserName { get; }

		bool IsAuthorized { get; }
		bool IsOwner { get; }
		bool CanEdit { get; }
	}
}
