/*
 * Maps a Genres_Alias row that gives another alias text for the genre with GenreId. AliasId is
 * excluded from writes.
 */
using BLToolkit.Mapping;
using BLToolkit.DataAccess;
using BLToolkit.Reflection;

namespace Fb2Library.Entities
{
	[TableName(Name = "Genres_Alias")]
	public partial class GenreAliasInfo
	{
		[MapValue(null)]
		[NonUpdatable]
		public virtual int AliasId { get; set; } 
		public virtual int GenreId { get; set; } 
		public virtual string GenreAlias { get; set; } 
	} 
} 
