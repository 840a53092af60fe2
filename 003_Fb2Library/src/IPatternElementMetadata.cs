/*
 * Pattern elements paired with descriptions, both held as arrays, read through
 * PatternElementMetadataView.
 */
using System.ComponentModel.Composition;

namespace Fb2Library
{
	[MetadataViewImplementation(typeof(PatternElementMetadataView))]
	public interface IPatternElementMetadata
	{
		string[] Pattern { get; }

		string[] Description { get; }
	}
}
