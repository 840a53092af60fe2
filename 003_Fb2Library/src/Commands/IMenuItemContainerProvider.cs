/*
 * Turns an arbitrary item into the WPF MenuItem that will hold it in a menu.
 */
using System.Windows.Controls;

namespace Fb2Library.Commands
{
	public interface IMenuItemContainerProvider
	{
		MenuItem CreateItemContainer(object item);
	}
}
