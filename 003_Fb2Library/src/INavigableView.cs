/*
 * A view with a navigation target that can be refreshed, activated and deactivated.
 */
namespace Fb2Library
{
	public interface INavigableView
	{
		NavigationTarget Target { get; set; }
		void Refresh();

		void Activate();
		void Deactivate();
	}
}
