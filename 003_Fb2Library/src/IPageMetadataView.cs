/*
 * Page metadata with single values, read through PageMetadataView: URI, title, color, position,
 * startup display, maximum occurrences and closability.
 */
using System.ComponentModel.Composition;

namespace Fb2Library
{
	[MetadataViewImplementation(typeof(PageMetadataView))]
	public interface IPageMetadataView
	{
		string PageUri { get; }
		bool ShowOnStartup { get; }
		int Position { get; }
		int MaxOccurs { get; }
		bool IsClosable { get; }
		string Color { get; }
		string PageTitle { get; }
	}
}
