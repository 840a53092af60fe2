/*
 * Metadata for a layout switch command: label, resource type, small image, key tip and the page
 * URIs it covers.
 */
using System;
using System.Collections.Generic;

namespace Fb2Library
{
	public interface ISwitchLayoutCommandMetadata
	{

		string LabelTitle { get; }

		Type ResourceType { get; }

		string SmallImage { get; }

		string KeyTipKey { get; }

		IEnumerable<string> PageUri { get; }
	}
}
