/*
 * Represents one row of the books table as a book object. The Column attributes map properties to
 * table columns, and the IDocumentContainer and IFictionBook members expose the same data through
 * the library's document model. DocumentInfo and TitleInfo are built on first read from this
 * object, can be replaced through their setters, and share one lock. Genres are stored as one
 * colon-separated string and split on demand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using BLToolkit.DataAccess;
using BLToolkit.Mapping;
using Fb2Library.Extensibility;
using Fb2Library.ObjectModel;
using Fb2Library.Services;
using VirtualFileSystem;

[Table(Name = "books")]
internal sealed class BookTable : IDocumentContainer, IFictionBook
{
	#region [.fields.]
	/// <summary>
	/// Volatile so that a thread which skips the lock after the getter's unlocked null test still
	/// sees the assigned reference. Null means the node has not been built yet.
	/// </summary>
	private volatile IDocumentInfoNode m_DocumentInfo = null;
	private volatile ITitleInfoNode m_BookInfo = null;
	private readonly IList<ICustomInfoNode> m_CustomInfo;
	private readonly List<AuthorData> m_Authors = new List<AuthorData>();
	private readonly List<SequenceInfo> m_Sequences = new List<SequenceInfo>();
	/// <summary>
	/// Guards the creation and replacement of both lazily built nodes, DocumentInfo and TitleInfo.
	/// </summary>
	private readonly Object m_ReaderLock = new object();
	#endregion

	public BookTable()
	{
		m_CustomInfo = new List<ICustomInfoNode>();
	}

	#region [DB columns]
	[Column(Name="id")]
	public Int32 Id { get; set; }

	[Column(Name = "id_author")]
	public Int32 AuthorId { get; set; }

	[Column(Name="title")]
	public String BookTitle { get; set; }

	[Column(Name="annotation")]
	public String Annotation { get; set; }

	[Column(Name="genres")]
	public String GenreList { get; set; }

	[Column(Name="id_archive")]
	public Int32? ArchiveId { get; set; }

	[Column(Name="archive_filename")]
	public String ArchiveFileName { get; set; }

	[Column(Name="file_name")]
	public String FileName { get; set; }

	[Column(Name="file_size")]
	public Int32 FileSize { get; set; }

	public Nullable<DateTime> FileDate { get; set; }

	[Column(Name="file_type")]
	public String FileType { get; set; }

	[Column(Name="description")]
	public String Description { get; set; }

	[Column(Name="rating")]
	public Int32? Rating { get; set; }

	[Column(Name="md5sum")]
	public String Md5Sum { get; set; }

	[Column(Name="lang")]
	public String Lang { get; set; }

	[Column(Name="year")]
	public Int32? Year { get; set; }

	public IFileObject FileObject { get; set; }
	public IFileObject Metadata { get; set; }
	public String FileUrl { get; set; }
	#endregion

	public List<AuthorData> Authors { get { return m_Authors; } }
	public List<SequenceInfo> Sequences { get { return m_Sequences; } }

	#region [IDocumentContainer members]
	public IDocumentInfoNode DocumentInfo
	{
		get
		{
			// Double-checked test: the unlocked check skips the lock once the node exists. The
			// second check inside the lock keeps two threads that both saw null from each building
			// a DocumentInfo.
			if (m_DocumentInfo == null)
			{
				lock (m_ReaderLock)
				{
					if (m_DocumentInfo == null)
					{
						m_DocumentInfo = new DocumentInfo(this);
					}
				}
			}
			
			return m_DocumentInfo;
		}

		set 
		{
			// Assigning under the same lock as the getter's build step keeps a set from
			// interleaving with construction. Setting null makes the next read build a fresh node.
			lock (m_ReaderLock)
			{
				m_DocumentInfo = value;
			}
		}
	}

	public ITitleInfoNode TitleInfo
	{
		get
		{
			if (m_BookInfo == null)
			{
				lock (m_ReaderLock)
				{
					if (m_BookInfo == null)
					{
						// Built lazily in the same way as DocumentInfo, and given this row as its
						// source.
						m_BookInfo = new BookTitleInfo(this);
					}
				}
			}
			
			return m_BookInfo;
		}

		set 
		{
			lock (m_ReaderLock)
			{
				m_BookInfo = value;
			}
		}
	}

	public ITitleInfoNode SrcTitleInfo { get; set; }

	public IPublishInfoNode PublishInfo { get; set; }

	public IList<ICustomInfoNode> CustomInfo { get { return m_CustomInfo; } }

	public byte[] CoverpageImage { get; set; }

	public void SetCoverpageImage(Byte[] content, String mimeType, String href)
	{
	}

	public void ClearCoverpageImage()
	{
	}
	#endregion

	#region [hex helpers]
	/// <summary>
	/// Converts one hex character to its value from 0 to 15 and accepts both cases, so 'c' and 'C'
	/// both give 12. Any other character yields Byte.MaxValue.
	/// </summary>
	private static byte hexDigitToByte(char digit)
	{
		if (digit >= '0' && digit <= '9') return (byte)(digit - '0');
		if (digit >= 'a' && digit <= 'f') return (byte)(digit - 'a' + 0x0A);
		if (digit >= 'A' && digit <= 'F') return (byte)(digit - 'A' + 0x0A);
		return Byte.MaxValue;
	}

	/// <summary>
	/// Decodes two characters per byte, high nibble first: "3A" gives 3 &lt;&lt; 4 | 10 = 0x3A. The
	/// length is halved with integer division, so an odd trailing character is ignored.
	/// </summary>
	private static byte[] getBytes(String line)
	{
		UInt32 encoded_size = (UInt32)(line.Length / 2);
		Byte[] bytes = new Byte[encoded_size];
		Int32 j = 0;
		for (int i = 0; i < encoded_size; i++)
		{
			bytes[i] = (Byte)((hexDigitToByte(line[j]) << 4) | (hexDigitToByte(line[j + 1])));
			j += 2;
		}
		return bytes;
	}
	#endregion

	#region [IFictionBook members]
	/// <summary>
	/// Exposes the integer key as an Object for the IFictionBook interface.
	/// </summary>
	public Object BookId { get { return Id; } }
	#endregion

	#region [IFictionBook members]
	public IMimeType MimeType { get; set; }
	#endregion

	#region [IFictionBook members]
	public IEnumerable<String> Genres
	{
		get
		{
			// The split runs on first enumeration, not when the property is read. A null
			// GenreList yields nothing. Empty entries are dropped: "a::b:" yields "a" and "b".
			if (GenreList == null)
			{
				yield break;
			}

			foreach (String g in GenreList.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries))
			{
				yield return g;
			}
		}
	}
	#endregion
}
