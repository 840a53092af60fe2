using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;

namespace Fb2Library
{
	/// <summary>
	/// The main window's automation peer while accessibility is off: it reports no children, so
	/// UI automation clients don't walk the window's large visual tree.
	/// </summary>
	internal sealed class AccessibilityPeer : WindowAutomationPeer
	{
		public AccessibilityPeer(Window owner)
			: base(owner)
		{
		}

		protected override List<AutomationPeer> GetChildrenCore()
		{
			return null;
		}
	}
}
