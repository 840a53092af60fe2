/*
 * Tool window metadata: id, anchor side, a secondary flag and a small image.
 */
namespace Fb2Library
{
	public interface IToolWindowMetadata
	{
		string Id { get; }

		ToolWindowAnchor Anchor { get; }

		bool IsSecondary { get; }

		string SmallImageSource { get; }
	}
}
