using Fb2Library.Entities;
using Fb2Library.Models;
using System;
using System.Collections.Generic;

/// <summary>
/// Represents event arguments for event-delegate pattern.
/// </summary>
internal sealed class BookUpdateEventArgs : System.EventArgs
{
	#region Fields
	
	/// <summary>
	/// Book property storage
	/// </summary
	readonly Fb2Library.Models.BookViewModel book;
	
	/// <summary>
	/// BookId property storage
	/// </summary
	readonly int bookId;
	
	/// <summary>
	/// Actions list
	/// </summary
	readonly System.Collections.Generic.List<System.Action<Fb2Library.Models.BookViewModel>> actions = new System.Collections.Generic.List<System.Action<Fb2Library.Models.BookViewModel>>(1);
	
	/// <summary>
	/// ChangeSet property backing field
	/// </summary
	BookChangeSet changeSet;
	#endregion
	
	/// <summary>
	/// Initializes a new instance of the BookUpdateEventArgs class.
	/// </summary>
	public BookUpdateEventArgs(Fb2Library.Models.BookViewModel book)
	{
		if ((book == null))
		{
			throw new System.ArgumentNullException(StringTable.ejy(2004200728));
		}
		this.book = book;
	}
	
	/// <summary>
	/// Initializes a new instance of the BookUpdateEventArgs class.
	/// </summary>
	public BookUpdateEventArgs(int bookId)
	{
		// With this constructor Book stays null and BookId returns the stored id; ApplyChanges
		// then needs a view model passed in.
		this.bookId = bookId;
	}
	
	/// <summary>
	/// Gets book view model.
	/// </summary>
	public Fb2Library.Models.BookViewModel Book
	{
		get
		{
			return this.book;
		}
	}
	
	/// <summary>
	/// Gets book ID.
	/// </summary>
	public int BookId
	{
		get
		{
			if ((book != null))
			{
				// When a view model was given, its id wins over the stored field, which is zero in
				// that case.
				return book.BookId;
			}
			else
			{
				return bookId;
			}
		}
	}
	
	/// <summary>
	/// Sets mark indicating whether book is queued to read.
	/// </summary>
	public bool ToRead
	{
		set
		{
			// Setters only queue an assignment; nothing changes until ApplyChanges, and setting a
			// property twice queues two actions that run in order.
			this.actions.Add(book => book.ToRead = value);
		}
	}
	
	/// <summary>
	/// Sets mark indicating whether book has been readed.
	/// </summary>
	public bool Readed
	{
		set
		{
			this.actions.Add(book => book.Readed = value);
		}
	}
	
	/// <summary>
	/// Sets mark indicating whether book is favorite.
	/// </summary>
	public bool Favorite
	{
		set
		{
			this.actions.Add(book => book.Favorite = value);
		}
	}
	
	/// <summary>
	/// Sets rating of book.
	/// </summary>
	public double Rating
	{
		set
		{
			this.actions.Add(book => book.Rating = value);
		}
	}
	
	/// <summary>
	/// Sets an value indicating whether book file is accessible.
	/// </summary>
	public bool IsNotExists
	{
		set
		{
			this.actions.Add(book => book.IsNotExists = value);
		}
	}
	
	/// <summary>
	/// Sets value representing book's label color.
	/// </summary>
	public System.Nullable<int> LabelColor
	{
		set
		{
			this.actions.Add(book => book.LabelColor = value);
		}
	}
	
	/// <summary>
	/// Gets value representing commands which has done some changes. 
	/// </summary>
	/// <remarks>
	/// If value of this property equals <c>null</c>, then command hasn't done any chages.
	/// </remarks
	public BookChangeSet ChangeSet
	{
		get
		{
			return this.changeSet;
		}
		set
		{
			this.changeSet = value;
		}
	}

	/// <summary>
	/// Applies actions to book item.
	/// </summary>
	public void ApplyChanges(Fb2Library.Models.BookViewModel book)
	{
		if ((book == null))
		{
			throw new System.ArgumentNullException(StringTable.ejy(2004198847));
		}
		// Queued actions run in the order the properties were set, and only after them is the
		// change set applied, so it sees the updated values.
		foreach (System.Action<Fb2Library.Models.BookViewModel> t in this.actions)
		{
			t(book);
		}
		// A null change set means no further changes to apply.
		if (ChangeSet != null)
		{
			ChangeSet.ApplyToViewModel(book);
		}
	}
}
