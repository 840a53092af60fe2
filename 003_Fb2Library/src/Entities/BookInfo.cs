/*
 * Maps one row of the Books table through BLToolkit, with BookId as its non-nullable primary key,
 * and carries five lists beside the columns that the mapper skips. A book is built empty, by id
 * alone, or from the gathered author, translator, document-author, sequence and genre lists. The
 * list constructor leaves BookId at zero and every column at its default. Description wraps the
 * entity in a fresh BookDescription on each read.
 */
using System;
using System.Collections.Generic;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;
using BLToolkit.Reflection;
using Fb2Library.ObjectModel;

namespace Fb2Library.Entities
{
	[TableName(Name = "Books")]
	[PrimaryKey("BookId")]
	[Nullable("BookId", false)]
	public partial class BookInfo
	{
		public BookInfo()
		{
		}

		/// <summary>
		/// Sets only the key: new BookInfo(42) gives BookId 42, every other column at its default
		/// and all five lists null.
		/// </summary>
		public BookInfo(int bookId)
		{
			BookId = bookId;
		}

		/// <summary>
		/// The lists the import gathered for the book; they are written to the link tables, not to
		/// the book's row.
		/// </summary>
		public BookInfo(List<Author> bookAuthors, List<Author> bookTranslators, List<Author> documentAuthors, List<SequenceInfo> bookSequences, List<IGenreInfoNode> bookGenres)
		{
			// The lists are stored by reference, not copied, so later changes the caller makes to
			// them show up here; a null argument leaves its property null.
			BookAuthors = bookAuthors;
			BookTranslators = bookTranslators;
			DocumentAuthors = documentAuthors;
			BookSequences = bookSequences;
			BookGenres = bookGenres;
		}

		/// <summary>
		/// BookId is the key that the class attributes declare non-nullable, so a book made with
		/// the empty or list constructor carries 0 until a value is set.
		/// </summary>
		public virtual int BookId { get; set; } 
		public virtual string File { get; set; } 
		public virtual string Path { get; set; } 
		public virtual long Size { get; set; } 
		public virtual string Extension { get; set; } 
		/// <summary>
		/// Known and unknown counts are kept apart for authors, translators and sequences.
		/// </summary>
		public virtual int KnownAuthors { get; set; } 
		public virtual int UnknownAuthors { get; set; } 
		public virtual int KnownTranslators { get; set; } 
		public virtual int UnknownTranslators { get; set; } 
		public virtual string Annotation { get; set; } 
		public virtual int LE { get; set; } 
		public virtual int KnownSequences { get; set; } 
		public virtual int UnknownSequences { get; set; } 
		public virtual int Date { get; set; } 
		public virtual long Demographics { get; set; } 
		public virtual long Cover { get; set; } 
		public virtual long Zip { get; set; } 
		public virtual long ZipFile { get; set; } 

		public virtual string BookTitle { get; set; }
		public virtual string FileName { get; set; }
		public virtual string FilePath { get; set; }
		public virtual long? FileSize { get; set; }
		public virtual DateTime? FileDate { get; set; }
		public virtual string Genrelist { get; set; }
		public virtual string AuthorList { get; set; }
		public virtual string Keywords { get; set; }
		public virtual string Lang { get; set; }
		public virtual string SrcLang { get; set; }
		public virtual DateTime? DateValue { get; set; }
		public virtual string DateText { get; set; }
		public virtual int? SequenceId { get; set; }
		public virtual string Sequence { get; set; }
		public virtual string SequenceNumber { get; set; }
		public virtual string ProgrammUsed { get; set; }
		public virtual DateTime? DocumentDateValue { get; set; }
		public virtual string DocumentDateText { get; set; }
		public virtual string SrcUrl { get; set; }
		public virtual string SrcOcr { get; set; }
		/// <summary>
		/// The document's own id, as the FB2 document-info gives it.
		/// </summary>
		public virtual string Id { get; set; }
		public virtual string Version { get; set; }
		public virtual string History { get; set; }
		public virtual string BookName { get; set; }
		public virtual string Publisher { get; set; }
		public virtual string City { get; set; }
		public virtual string Year { get; set; }
		public virtual string Isbn { get; set; }
		public virtual DateTime? DateInserted { get; set; }
		public virtual DateTime? DateUpdated { get; set; }
		/// <summary>
		/// Coverpage and Text are mapped as columns like the rest, and the arrays are kept as the
		/// caller set them, not copied.
		/// </summary>
		public virtual byte[] Coverpage { get; set; }
		public virtual byte[] Text { get; set; }
		public virtual int Userid { get; set; }
		public virtual string Username { get; set; }
		/// <summary>
		/// The title and authors squeezed into one upper-case key, so that one book listed twice is
		/// found again.
		/// </summary>
		public virtual string SurrogateId { get; set; }

		/// <summary>
		/// MapIgnore keeps the mapper from treating these lists as columns of Books, so they are
		/// read and written only through these properties.
		/// </summary>
		[MapIgnore]
		public virtual List<Author> BookAuthors { get; set; }
		[MapIgnore]
		public virtual List<Author> BookTranslators { get; set; }
		[MapIgnore]
		public virtual List<Author> DocumentAuthors { get; set; }
		[MapIgnore]
		public virtual List<SequenceInfo> BookSequences { get; set; }
		[MapIgnore]
		public virtual List<IGenreInfoNode> BookGenres { get; set; }

		[MapIgnore]
		public virtual BookDescription Description
		{
			// Nothing is cached: each read of Description builds a new BookDescription over this
			// same instance, so two reads give two distinct objects.
			get { return new BookDescription(this); }
		}
	} 
} 
