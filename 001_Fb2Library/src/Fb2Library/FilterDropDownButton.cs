/*
 * Makes a Fluent drop-down button use a bare ContentPresenter as the container for each item.
 */
using System.Windows;
using System.Windows.Controls;

using Fluent;

namespace Fb2Library
{
	public sealed class FilterDropDownButton : DropDownButton
	{
		protected override DependencyObject GetContainerForItemOverride()
		{
			return new ContentPresenter();
		}
	}
}
