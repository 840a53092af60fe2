/*
 * Closes, force-closes or activates a view identified by its URI.
 */
using System;

namespace Fb2Library.Views
{
	public interface IViewManager
	{
		void CloseView(Uri viewUri);
		void ActivateView(Uri viewUri);
		void ForceClose(Uri viewUri);
	}
}
