using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Entities;
using Fb2Library.Models;
using Odyssey.Controls;

namespace Fb2Library
{
	/// <summary>
	/// The library browser's built-in folders.
	/// </summary>
	public enum StandardFolderKind
	{
		AllBooks,
		RecentlyAdded,
		RecentlyRead,
		Search
	}

	/// <summary>
	/// A built-in folder of the library browser: all books, the books added or read within the last month, or the
	/// books whose title holds the text typed into the breadcrumb bar below the search folder's path.
	/// </summary>
	public class StandardFolderViewModel2 : StandardFolderViewModel
	{
		private readonly StandardFolderKind kind;
		private readonly LibraryBrowser browser;
		private readonly BreadcrumbBar breadcrumbBar;
		private string searchText;

		public StandardFolderViewModel2([Localizable(false)] string name, StandardFolderKind kind)
			: base(name)
		{
			this.kind = kind;
		}

		public StandardFolderViewModel2([Localizable(false)] string name, LibraryBrowser browser, BreadcrumbBar breadcrumbBar)
			: this(name, StandardFolderKind.Search)
		{
			this.browser = browser;
			this.breadcrumbBar = breadcrumbBar;
			DependencyPropertyDescriptor.FromProperty(BreadcrumbBar.PathProperty, typeof(BreadcrumbBar)).AddValueChanged(breadcrumbBar, OnBreadcrumbPathChanged);
		}

		public StandardFolderKind Kind
		{
			get { return kind; }
		}

		/// <summary>
		/// A path typed below this folder's own ("...\SearchResults\war") searches for its last part and shows this folder.
		/// </summary>
		private void OnBreadcrumbPathChanged(object sender, EventArgs e)
		{
			string path = breadcrumbBar.Path;
			string[] names = String.IsNullOrEmpty(path) ? new string[0] : path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
			if (names.Length < 2 || names[names.Length - 2] != Name)
			{
				return;
			}
			searchText = names[names.Length - 1];
			if (browser.SelectedFolder != this)
			{
				browser.SelectedFolder = this;
			}
			else
			{
				OnQueryChanged();
			}
		}

		internal override IQueryable<BookViewModel> GetQuery(DbManager db, int userid)
		{
			IQueryable<BookViewModel> query = GetBaseQuery(db, userid);
			DateTime monthAgo = DateTime.Today.AddMonths(-1);
			switch (kind)
			{
				case StandardFolderKind.RecentlyAdded:
					return query.Where(b => b.DateInserted >= monthAgo);
				case StandardFolderKind.RecentlyRead:
					return from b in query
						   join h in db.GetTable<History>() on b.BookId equals h.BookId
						   where h.UserId == userid && h.Read && h.DateRead >= monthAgo
						   select b;
				case StandardFolderKind.Search:
					if (String.IsNullOrEmpty(searchText))
					{
						return query.Where(b => false);
					}
					string text = searchText;
					return query.Where(b => b.BookTitle.Contains(text));
			}
			return query;
		}
	}
}
