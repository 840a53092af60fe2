/*
 * Maps a row of the Books table onto the FB2 object model, so that one object serves as the book's
 * document info, title info, container and book. Column-mapped properties hold the stored
 * metadata. The list properties are created only when they are first read. DocumentInfo and
 * TitleInfo both resolve to this same object unless another document info is assigned. BookKey
 * builds a lookup key from the library id or the file location.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.IO;
using Fb2Library.ObjectModel;
using Fb2Library.Services;
using VirtualFileSystem;

[Table(Name = "Books")]
internal sealed class LibraryBookNode : IDocumentInfoNode, ITitleInfoNode, IDocumentContainer, IFictionBook
{
	/// <summary>
	/// Each Lazy uses its parameterless constructor, so an empty List is created on the first read
	/// of Value, and lists that are never read are never allocated.
	/// </summary>
	private readonly Lazy<List<IAuthorInfoNode>> authors;
	private readonly Lazy<List<IAuthorInfoNode>> documentAuthors;
	private readonly Lazy<List<IGenreInfoNode>> genres;
	private readonly Lazy<List<IAuthorInfoNode>> translators;
	private readonly Lazy<List<IAuthorInfoNode>> publishers;
	private readonly Lazy<List<String>> sourceUrl;
	private readonly Lazy<List<ICustomInfoNode>> customInfo;
	private readonly Lazy<List<ISequenceInfoNode>> sequences;
	private IDocumentInfoNode documentInfo;

	public LibraryBookNode()
	{
		authors = new Lazy<List<IAuthorInfoNode>>();
		documentAuthors = new Lazy<List<IAuthorInfoNode>>();
		translators = new Lazy<List<IAuthorInfoNode>>();
		genres = new Lazy<List<IGenreInfoNode>>();
		publishers = new Lazy<List<IAuthorInfoNode>>();
		sourceUrl = new Lazy<List<String>>();
		customInfo = new Lazy<List<ICustomInfoNode>>();
		sequences = new Lazy<List<ISequenceInfoNode>>();
	}

	/// <summary>
	/// Идентификатор книги в БД
	/// </summary>
	[Column(Name = "BookID")]
	public Int32 BookId { get; set; }

	/// <summary>
	/// Название книги
	/// </summary>
	[Column(Name = "Title")]
	public String BookTitle { get; set; }

	/// <summary>
	/// Номер книги в файле с набором книг
	/// </summary>
	[Column(Name = "InsideNo")]
	public Int32? FileIndex { get; set; }

	[Column(Name = "Folder")]
	public String Folder { get; set; }

	[Column(Name = "FileName")]
	public String FileName { get; set; }

	[Column(Name = "Ext")]
	public String Extension { get; set; }

	[Column(Name = "BookSize")]
	public Int64? FileSize { get; set; }

	[Column(Name = "Lang")]
	public String Lang { get; set; }

	[Column(Name = "IsDeleted")]
	public Boolean IsDeleted { get; set; }

	[Column(Name = "LibID")]
	public String LibraryId { get; set; }

	public IList<IAuthorInfoNode> Authors
	{
		get { return authors.Value; }
	}

	/// <summary>
	/// This explicit implementation gives callers that go through IDocumentInfoNode a separate list
	/// of document authors, kept apart from the book authors in the public Authors property.
	/// </summary>
	IList<IAuthorInfoNode> IDocumentInfoNode.Authors
	{
		get { return documentAuthors.Value; }
	}

	public IList<IGenreInfoNode> Genres
	{
		get { return genres.Value; }
	}

	public IList<IAuthorInfoNode> Translators
	{
		get { return translators.Value; }
	}

	public IList<ISequenceInfoNode> Sequences
	{
		get { return sequences.Value; }
	}

	public IAnnotationInfoNode Annotation { get; set; }

	public String Keywords { get; set; }

	public DateTime? Date { get; set; }

	public String SourceLang { get; set; }

	public String DateString { get; set; }

	public String ProgramUsed { get; set; }

	public String SourceOCR { get; set; }

	public String Id { get; set; }

	public Single? Version { get; set; }

	public String History { get; set; }

	public IList<String> SourceUrl
	{
		get { return sourceUrl.Value; }
	}

	public IList<IAuthorInfoNode> Publishers
	{
		get { return publishers.Value; }
	}

	public IDocumentInfoNode DocumentInfo
	{
		// If no document info has been assigned, the node stands in for itself, so document-level
		// reads such as IDocumentInfoNode.Authors land on this object's own fields.
		get { return documentInfo ?? this; }
		set { documentInfo = value; }
	}

	public ITitleInfoNode TitleInfo
	{
		get { return this; }
		// Title info is always this object, so assigning a different one is rejected.
		set { throw new NotSupportedException(); }
	}

	public IList<ICustomInfoNode> CustomInfo
	{
		get { return customInfo.Value; }
	}

	public Byte[] CoverpageImage { get; set; }

	public ITitleInfoNode SrcTitleInfo { get; set; }

	public IPublishInfoNode PublishInfo { get; set; }

	public IFileObject FileObject { get; set; }

	public IFileObject Metadata { get; set; }

	public DateTime? FileDate { get; set; }

	/// <summary>
	/// A missing size is reported as 0.
	/// </summary>
	Int32 IDocumentContainer.FileSize => (Int32) (FileSize ?? 0L);

	public String FileUrl { get; set; }

	/// <summary>
	/// The book identity exposed through IFictionBook is the string LibraryId, not the numeric
	/// database BookId.
	/// </summary>
	Object IFictionBook.BookId => LibraryId;

	/// <summary>
	/// The key is LibraryId when it is set. Otherwise it comes from the file location: with Folder
	/// "a", FileName "b" and Extension ".fb2" it is "a" and "b.fb2" joined by the platform path
	/// separator. With an empty Folder it is just "b.fb2".
	/// </summary>
	public String BookKey
		=>
			LibraryId ??
			(string.IsNullOrEmpty(Folder) ? FileName + Extension : Path.Combine(Folder, FileName + Extension));

	public void SetCoverpageImage(Byte[] image, String fileName, String mimeType)
	{
	}

	public void ClearCoverpageImage()
	{
	}

	public IMimeType MimeType { get; set; }
}
