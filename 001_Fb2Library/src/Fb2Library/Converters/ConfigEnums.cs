namespace Fb2Library.Converters
{
	/// <summary>
	/// Which side of the page the cover image of a book stands on in the reader.
	/// </summary>
	public enum ImageHorizonalAnchor
	{
		PageLeft,
		PageRight
	}

	/// <summary>
	/// The unit file sizes are shown in; Auto picks it by the size.
	/// </summary>
	public enum FileSizeScaleType
	{
		Auto
	}
}
