// Stand-in for Infragistics.Windows.Utilities (not served here): the visual-tree search Fb2Library calls.
using System;
using System.Windows;
using System.Windows.Media;

namespace Infragistics.Windows
{
	public static class Utilities
	{
		public static DependencyObject GetDescendantFromType(DependencyObject startingElement, Type type, bool allowSubclassOfType)
		{
			int count = startingElement is Visual ? VisualTreeHelper.GetChildrenCount(startingElement) : 0;
			for (int i = 0; i < count; i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(startingElement, i);
				if (child.GetType() == type || (allowSubclassOfType && type.IsInstanceOfType(child)))
				{
					return child;
				}
				DependencyObject descendant = GetDescendantFromType(child, type, allowSubclassOfType);
				if (descendant != null)
				{
					return descendant;
				}
			}
			return null;
		}
	}
}
