/*
 * MEF metadata for an options group, giving its name and position, read through
 * OptionGroupMetadataView.
 */
using System.ComponentModel.Composition;

namespace Fb2Library
{
	[MetadataViewImplementation(typeof(OptionGroupMetadataView))]
	public interface IOptionsGroupMetadata
	{
		string GroupName { get; }
		int GroupPosition { get; }
	}
}
