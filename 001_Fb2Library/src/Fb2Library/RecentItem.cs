using System;
using Fb2Library.ObjectModel;

namespace Fb2Library
{
	/// <summary>
	/// A recently opened library file. Two items for the same file are equal, so opening a file
	/// again moves its entry to the top of the list instead of adding another.
	/// </summary>
	public sealed class RecentItem : PinnableItem
	{
		private readonly string filename;

		public RecentItem(string filename)
		{
			this.filename = filename;
		}

		public string Filename
		{
			get { return filename; }
		}

		public override bool Equals(object obj)
		{
			RecentItem other = obj as RecentItem;
			return other != null && StringComparer.OrdinalIgnoreCase.Equals(filename, other.filename);
		}

		public override int GetHashCode()
		{
			return StringComparer.OrdinalIgnoreCase.GetHashCode(filename);
		}
	}
}
