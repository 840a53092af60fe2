/*
 * Maps a Books_Sequences row that places a book in a sequence, with its number in that sequence.
 */
using System;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;
using BLToolkit.Reflection;

namespace Fb2Library.Entities
{
	[Association(KeyName = "bookid", ThisKey = "BookId", OtherKey = "BookId")]
	[Association(KeyName = "sequenceid", ThisKey = "SequenceId", OtherKey = "SequenceId")]
	[TableName(Name = "Books_Sequences")]
	public partial class BookSequenceInfo
	{
		public virtual string BookId { get; set; } 
		public virtual int SequenceId { get; set; } 
		public virtual int SequenceNumber { get; set; } 
		/// <summary>
		/// TokenType reads and writes the column named Type.
		/// </summary>
		[ColumnName("Type")]
		public virtual int TokenType { get; set; } 
	} 
} 
