namespace Fb2Library
{
	/// <summary>
	/// An item of the collection feed and the version it carries.
	/// </summary>
	internal sealed class IndexVersionPair<TIndex, TVersion>
	{
		private readonly TIndex index;
		private readonly TVersion version;

		public IndexVersionPair(TIndex index, TVersion version)
		{
			this.index = index;
			this.version = version;
		}

		public TIndex Index
		{
			get { return index; }
		}

		public TVersion Version
		{
			get { return version; }
		}
	}
}
