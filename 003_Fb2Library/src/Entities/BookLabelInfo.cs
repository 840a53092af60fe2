/*
 * Maps a Booklabels row: label id, label name and a color stored as a plain int.
 */
using BLToolkit.Mapping;
using BLToolkit.DataAccess;
using BLToolkit.Reflection;

namespace Fb2Library.Entities
{
    [TableName(Name = "Booklabels")]
	public partial class BookLabelInfo
	{
		public virtual int BookLabelId { get; set; } 
		public virtual string LabelName { get; set; } 
		public virtual int Color { get; set; } 
	} 
} 
