/*
 * Options page metadata held as arrays, the shape MEF uses for repeated values, and read through
 * OptionsPageMetadataView.
 */
using System;
using System.ComponentModel.Composition;

namespace Fb2Library
{
	[MetadataViewImplementation(typeof(OptionsPageMetadataView))]
	public interface IOptionsPageMetadata
	{
		string[] PageUri { get; }
		string[] CategoryName { get; }
		int[] Position { get; }
		Type[] OptionsGroup { get; }
	}
}
