/*
 * Groups the books of the base query by their author list; GetQuery adds no filter of its own to
 * that query.
 */
using System;
using System.ComponentModel;
using System.Linq;
using BLToolkit.Data;
using Fb2Library.Models;

namespace Fb2Library
{
	/// <summary>
	/// The whole library grouped by author.
	/// </summary>
	public class AuthorFolderViewModel : VirtualFolderViewModel
	{
		/// <summary>
		/// Static, so every instance returns the same one-pair array; both selectors read
		/// AuthorList.
		/// </summary>
		private static readonly SelectorPair<BookViewModel>[] groupByDescriptor = {
				new SelectorPair<BookViewModel>(x => x.AuthorList, x => x.AuthorList) };

		public AuthorFolderViewModel([Localizable(false)] String name)
			: base(name)
		{
		}

		internal override SelectorPair<BookViewModel>[] GroupByDescriptor
		{
			get { return groupByDescriptor; }
		}

		internal override IQueryable<BookViewModel> GetQuery(DbManager db, Int32 userid)
		{
			return GetBaseQuery(db, userid);
		}
	}
}
