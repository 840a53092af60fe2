/*
 * Edges a tool window can be anchored to: left, bottom or right.
 */
namespace Fb2Library
{
	public enum ToolWindowAnchor
	{
		Left,
		Bottom,
		Right
	}
}
