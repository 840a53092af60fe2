using System;

namespace Fb2Library
{
	/// <summary>
	/// One update of an online collection, as its feed lists it: the version it brings the
	/// collection to and the file that carries it.
	/// </summary>
	internal sealed class CollectionItem
	{
		public string Version { get; set; }

		public Uri ItemUri { get; set; }

		public long ItemLength { get; set; }
	}
}
