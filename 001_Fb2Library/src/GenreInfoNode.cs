/*
 * Holds one genre entry of a book: the genre code read from a library listing, plus an optional
 * match value that may be null.
 */
using Fb2Library.ObjectModel;

internal sealed class GenreInfoNode : IGenreInfoNode
{
	#region Properties

	/// <summary>Свойство.</summary>
	public string Genre
	{
		get { return this.genre; }
		set { this.genre = value; }
	}

	/// <summary>Свойство.</summary>
	public int? Match
	{
		get { return this.match; }
		set { this.match = value; }
	}

	#endregion
	#region Fields

	private string genre;
	private int? match;

	#endregion
}
