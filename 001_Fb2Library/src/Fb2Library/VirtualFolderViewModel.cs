/*
 * Base for folders whose books come from a database query instead of a stored list. Subclasses
 * supply GetQuery, which can narrow GetBaseQuery for one user, and may add grouping through
 * GroupByDescriptor and detail content. They raise QueryChanged or CollectionChanged when their
 * results change. CollectionChanged counts its handlers so that a subclass's Subscribe runs when
 * the first one arrives and Unsubscribe runs when the last one leaves. These folders are
 * collapsible, start collapsed and never return a child by name.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using Fb2Library.Models;
using System.Linq.Dynamic;
using System.Linq;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Entities;

namespace Fb2Library
{

	public abstract class VirtualFolderViewModel : TopLayerFolder
	{

		private readonly 		String					name;

		private 		EventHandler	queryChanged;
		private 		NotifyCollectionChangedEventHandler	collectionChanged;

		/// <summary>
		/// Builds the folder's book query for the given user against the open DbManager; the query
		/// is composed here and run later by whoever enumerates it.
		/// </summary>
		internal abstract 		IQueryable<BookViewModel>	GetQuery(DbManager db, Int32 userid);

		/// <summary>
		/// Every book with the given user's marks: read and favourite from History, to read from
		/// the user's ToRead rows not yet read, the rating from Grade. Subclasses narrow it.
		/// </summary>
		internal static IQueryable<BookViewModel> GetBaseQuery(DbManager db, Int32 userid)
		{
			// Each of the three joins is a left join. DefaultIfEmpty keeps a book that has no
			// matching row and leaves the row variable null, which is why the mapping checks for
			// null. If a user has several matching rows in one table, the book appears once per
			// combination.
			return from b in db.GetTable<BookInfo>()
				   from h in db.GetTable<History>().Where(h => h.BookId == b.BookId && h.UserId == userid).DefaultIfEmpty()
				   from t in db.GetTable<ToRead>().Where(t => t.BookId == b.BookId && t.UserId == userid).DefaultIfEmpty()
				   from g in db.GetTable<Grade>().Where(g => g.BookId == b.BookId && g.UserId == userid).DefaultIfEmpty()
				   select new BookViewModel
				   {
					   // Example: a book with a History row (Read true, Favorite false), a ToRead
					   // row with Read true and no Grade row maps to Readed true, Favorite false,
					   // ToRead false and Rating 0.
					   BookId = b.BookId,
					   BookTitle = b.BookTitle,
					   AuthorList = b.AuthorList,
					   Genrelist = b.Genrelist,
					   Sequence = b.Sequence,
					   SequenceNumber = b.SequenceNumber,
					   SequenceId = b.SequenceId,
					   FileSize = b.FileSize,
					   FilePath = b.FilePath,
					   Extension = b.Extension,
					   Lang = b.Lang,
					   DateInserted = b.DateInserted,
					   Readed = h != null && h.Read,
					   Favorite = h != null && h.Favorite,
					   ToRead = t != null && !t.Read,
					   Rating = g != null ? g.Score : 0
				   };
		}

		/// <summary>
		/// A null name throws ArgumentNullException, even though the base constructor has already
		/// received it.
		/// </summary>
		protected VirtualFolderViewModel( [Localizable(false)] String name): base(name)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			this.name = name;

			this.IsExpanded = false;
		}

		/// <summary>
		/// A shared zero-length array, so folders without grouping return an empty descriptor
		/// rather than null.
		/// </summary>
		private static readonly 		SelectorPair<BookViewModel>[] 	emptyGroupBy = new SelectorPair<BookViewModel>[0];

		public event EventHandler QueryChanged
		{
			add { queryChanged += value; }
			remove { queryChanged -= value; }
		}

		/// <summary>
		/// The add accessor runs a compare-exchange loop that retries until the combined delegate
		/// is stored with no other thread's change in between. If the stored delegate then holds
		/// exactly one handler, this was the first subscriber and Subscribe runs.
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add
			{
				NotifyCollectionChangedEventHandler eventHandler = collectionChanged;
				NotifyCollectionChangedEventHandler notifyCollectionChangedEventHandler;
				NotifyCollectionChangedEventHandler value2;
				do
				{
					notifyCollectionChangedEventHandler = eventHandler;
					value2 = (NotifyCollectionChangedEventHandler)System.Delegate.Combine(notifyCollectionChangedEventHandler, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref collectionChanged, value2, notifyCollectionChangedEventHandler);
				}
				while ((object)eventHandler != notifyCollectionChangedEventHandler);
				if (value2.GetInvocationList().Length == 1)
				{
					Subscribe();
				}
			}
			// Uses the same loop. Delegate.Remove yields null once the last handler is gone, and
			// Unsubscribe then runs; removing from an event that already has no handlers also
			// calls Unsubscribe.
			remove
			{
				NotifyCollectionChangedEventHandler eventHandler = collectionChanged;
				NotifyCollectionChangedEventHandler notifyCollectionChangedEventHandler;
				NotifyCollectionChangedEventHandler value2;
				do
				{
					notifyCollectionChangedEventHandler = eventHandler;
					value2 = (NotifyCollectionChangedEventHandler)System.Delegate.Remove(notifyCollectionChangedEventHandler, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref collectionChanged, value2, notifyCollectionChangedEventHandler);
				}
				while ((object)eventHandler != notifyCollectionChangedEventHandler);
				if (value2 == null || value2.GetInvocationList().Length == 0)
				{
					Unsubscribe();
				}
			}
		}

		/// <summary>
		/// Hooks for subclasses to start and stop watching their data source; both are empty by
		/// default.
		/// </summary>
		protected virtual void Subscribe()
		{
		}

		protected virtual void Unsubscribe()
		{
		}

		public
		override
		Boolean IsCollapsible
		{
			get { return true; }
		}

		public
		override
		String Name
		{
			get { return this.name; }
		}

		public virtual Object DetailContent
		{
			get { return null; }
		}

		internal virtual SelectorPair<BookViewModel>[] GroupByDescriptor
		{
			get { return emptyGroupBy; }
		}

		/// <summary>
		/// Copies the handler into a local first, so an unsubscribe between the check and the call
		/// cannot leave it null.
		/// </summary>
		protected void OnQueryChanged()
		{
			EventHandler eventHandler = queryChanged;
			if (eventHandler != null)
			{
				eventHandler(this, EventArgs.Empty);
			}
		}

		protected void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
		{
			NotifyCollectionChangedEventHandler notifyCollectionChangedEventHandler = collectionChanged;
			if (notifyCollectionChangedEventHandler != null)
			{
				notifyCollectionChangedEventHandler(this, args);
			}
		}

		/// <summary>
		/// Returns null for any name, because these folders have no child folders to look up.
		/// </summary>
		public
		override
		AbstractFolderViewModel FindChild(String name)
		{
			return null;
		}
	}

}
