/*
 * Maps an Authors_Alias row: another last, middle and first name for the author given by AuthorId.
 */
using BLToolkit.Mapping;
using BLToolkit.DataAccess;
using BLToolkit.Reflection;

namespace Fb2Library.Entities
{
	[TableName(Name = "Authors_Alias")]
	public partial class AuthorAliasInfo
	{
		/// <summary>
		/// NonUpdatable keeps AliasId out of the columns written back.
		/// </summary>
		[MapValue(null)]
		[NonUpdatable]
		public virtual int AliasId { get; set; } 
		public virtual int AuthorId { get; set; } 
		public virtual string LastName { get; set; } 
		public virtual string MiddleName { get; set; } 
		public virtual string FirstName { get; set; } 
	} 
} 
