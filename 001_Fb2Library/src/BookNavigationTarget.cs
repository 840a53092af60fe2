/*
 * Holds what is needed to navigate to one book: the URI given to the base class, the imported
 * document entry, the book's file and a metadata file name. Each of the three is required to be
 * non-null and is fixed at construction. HasNext is the only value that can change afterwards. The
 * three static composite commands belong to the type, not to any one book.
 */
using System;

public sealed class BookNavigationTarget : Fb2Library.NavigationTarget
{
	private readonly Fb2Library.Import.Fb2DocumentEntry entry;
	private readonly VirtualFileSystem.IFileName bookFile;
	private readonly string metadataFile;
	/// <summary>
	/// False until a caller sets HasNext; nothing in this class changes it.
	/// </summary>
	private bool hasNext;
	public BookNavigationTarget(System.Uri uri, Fb2Library.Import.Fb2DocumentEntry entry, VirtualFileSystem.IFileName bookFile, string metadataFile) : base(uri)
	{
		if (entry == null)
		{
			throw new System.ArgumentNullException("entry");
		}
		if (bookFile == null)
		{
			throw new System.ArgumentNullException("bookFile");
		}
		if (metadataFile == null)
		{
			throw new System.ArgumentNullException("metadataFile");
		}
		this.entry = entry;
		this.bookFile = bookFile;
		this.metadataFile = metadataFile;
	}
	/// <summary>
	/// Static fields, so every instance shares one command object, which exists before any target
	/// is created.
	/// </summary>
	public static Fb2Library.Commands.CompositeCommand PrimaryCommand = new Fb2Library.Commands.CompositeCommand();
	public static Fb2Library.Commands.CompositeCommand SecondaryCommand = new Fb2Library.Commands.CompositeCommand();
	public static Fb2Library.Commands.CompositeCommand TertiaryCommand = new Fb2Library.Commands.CompositeCommand();
	public Fb2Library.Import.Fb2DocumentEntry Entry
	{
		get
		{
			return this.entry;
		}
	}
	public VirtualFileSystem.IFileName BookFile
	{
		get
		{
			return this.bookFile;
		}
	}
	public string MetadataFile
	{
		get
		{
			return this.metadataFile;
		}
	}
	public bool HasNext
	{
		get
		{
			return this.hasNext;
		}
		set
		{
			this.hasNext = value;
		}
	}
}
