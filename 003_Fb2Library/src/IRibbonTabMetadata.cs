/*
 * Ribbon tab metadata with a header and before and after placement objects, read through
 * RibbonTabMetadataView.
 */
using System.ComponentModel.Composition;

namespace Fb2Library
{
	[MetadataViewImplementation(typeof(RibbonTabMetadataView))]
	public interface IRibbonTabMetadata
	{
		object Before { get; }
		object After { get; }
		string Header { get; }
	}
}
