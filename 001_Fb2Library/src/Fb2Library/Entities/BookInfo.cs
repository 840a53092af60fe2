using System;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;
using BLToolkit.Reflection;

namespace Fb2Library.Entities
{
	[TableName(Name = "Books")]
	[PrimaryKey("BookId")]
	[Nullable("BookId", false)]
	public partial class BookInfo
	{
		public virtual string BookId { get; set; } 
		/// <summary>
		/// Path, Extension, Annotation, Demographics, Cover, Zip and ZipFile hold long values, not
		/// text; the shown code does not resolve them further.
		/// </summary>
		public virtual string File { get; set; } 
		public virtual long Path { get; set; } 
		public virtual long Size { get; set; } 
		public virtual long Extension { get; set; } 
		/// <summary>
		/// Known and unknown counts are kept apart for authors, translators and sequences.
		/// </summary>
		public virtual int KnownAuthors { get; set; } 
		public virtual int UnknownAuthors { get; set; } 
		public virtual int KnownTranslators { get; set; } 
		public virtual int UnknownTranslators { get; set; } 
		public virtual long Annotation { get; set; } 
		public virtual int LE { get; set; } 
		public virtual int KnownSequences { get; set; } 
		public virtual int UnknownSequences { get; set; } 
		public virtual int Date { get; set; } 
		public virtual long Demographics { get; set; } 
		public virtual long Cover { get; set; } 
		public virtual long Zip { get; set; } 
		public virtual long ZipFile { get; set; } 
	} 
} 
