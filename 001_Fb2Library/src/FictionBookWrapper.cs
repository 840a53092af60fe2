/*
 * Wraps an IFictionBook so it can also act as a document container. Every book member, including
 * the cover image calls, is forwarded to the wrapped instance. The file name, date, size, URL,
 * file object and metadata are held only in the wrapper and start as null or zero until a caller
 * sets them.
 */
using System;
using System.Collections.Generic;
using Fb2Library.ObjectModel;
using VirtualFileSystem;

internal sealed class FictionBookWrapper : IDocumentContainer, IFictionBook
{
	private readonly IFictionBook book;
	private string fileName;
	private DateTime? fileDate;
	private int fileSize;
	private IFileObject fileObject;
	private IFileObject metadata;
	private string fileUrl;
	/// <summary>
	/// The book is not checked here: a null one fails with a NullReferenceException only when a
	/// forwarded member is used.
	/// </summary>
	public FictionBookWrapper(IFictionBook book)
	{
		this.book = book;
	}

	public IDocumentInfoNode DocumentInfo
	{
		get
		{
			return book.DocumentInfo;
		}
		set
		{
			book.DocumentInfo = value;
		}
	}

	public ITitleInfoNode TitleInfo
	{
		get
		{
			return book.TitleInfo;
		}
		set
		{
			book.TitleInfo = value;
		}
	}

	public ITitleInfoNode SrcTitleInfo
	{
		get
		{
			return book.SrcTitleInfo;
		}
		set
		{
			book.SrcTitleInfo = value;
		}
	}

	public IPublishInfoNode PublishInfo
	{
		get
		{
			return book.PublishInfo;
		}
		set
		{
			book.PublishInfo = value;
		}
	}

	public IList<ICustomInfoNode> CustomInfo
	{
		get
		{
			return book.CustomInfo;
		}
	}

	public object BookId
	{
		get
		{
			return book.BookId;
		}
	}

	public byte[] CoverpageImage
	{
		get
		{
			return book.CoverpageImage;
		}
	}

	public void SetCoverpageImage(byte[] image, string name, string contentType)
	{
		book.SetCoverpageImage(image, name, contentType);
	}

	public void ClearCoverpageImage()
	{
		book.ClearCoverpageImage();
	}

	public Fb2Library.Services.IMimeType MimeType
	{
		get
		{
			return book.MimeType;
		}
	}

	/// <summary>
	/// The file fields are never passed to the wrapped book, so setting them leaves the book itself
	/// unchanged.
	/// </summary>
	public string FileName
	{
		get
		{
			return fileName;
		}
		set
		{
			fileName = value;
		}
	}

	public DateTime? FileDate
	{
		get
		{
			return fileDate;
		}
		set
		{
			fileDate = value;
		}
	}

	public int FileSize
	{
		get
		{
			return fileSize;
		}
		set
		{
			fileSize = value;
		}
	}

	public IFileObject FileObject
	{
		get
		{
			return fileObject;
		}
		set
		{
			fileObject = value;
		}
	}

	public IFileObject Metadata
	{
		get
		{
			return metadata;
		}
		set
		{
			metadata = value;
		}
	}

	public string FileUrl
	{
		get
		{
			return fileUrl;
		}
		set
		{
			fileUrl = value;
		}
	}
}
