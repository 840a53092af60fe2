/*
 * Turns the book's stored genre list into genre names, yielding nothing for a null or empty list.
 */
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using Fb2Library.ObjectModel;

[Table (Name = "books")]
internal sealed partial class BookTable : IDocumentContainer, IFictionBook
{
	public IEnumerable<string> Genres
	{
		get
		{
			if (string.IsNullOrEmpty (GenreList))
				yield break;

			var genreCodes = ParseGenreCodes (GenreList);
			foreach (var genreCode in genreCodes)
			{
				string genreName;
				// Codes without an entry in GenreNames are skipped.
				if (GenreNames.TryGetValue (genreCode, out genreName))
					yield return genreName;
			}
		}
	}
}
