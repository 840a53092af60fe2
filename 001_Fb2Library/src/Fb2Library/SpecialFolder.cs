using System;
using System.ComponentModel;
using System.Linq;
using BLToolkit.Data;
using Fb2Library.Models;

namespace Fb2Library
{
	/// <summary>
	/// The new books folder: the books added between From and To; a bound left empty is open.
	/// </summary>
	public class SpecialFolder : StandardFolderViewModel
	{
		private DateTime? from;
		private DateTime? to;

		public SpecialFolder([Localizable(false)] string name)
			: base(name)
		{
		}

		public DateTime? From
		{
			get { return from; }
			set
			{
				if (from != value)
				{
					from = value;
					NotifyPropertyChanged("From");
					OnQueryChanged();
				}
			}
		}

		public DateTime? To
		{
			get { return to; }
			set
			{
				if (to != value)
				{
					to = value;
					NotifyPropertyChanged("To");
					OnQueryChanged();
				}
			}
		}

		/// <summary>
		/// The dates the details pane edits.
		/// </summary>
		public override object DetailContent
		{
			get { return new NewsFolderDetails(this); }
		}

		internal override IQueryable<BookViewModel> GetQuery(DbManager db, int userid)
		{
			IQueryable<BookViewModel> query = GetBaseQuery(db, userid);
			if (from != null)
			{
				DateTime fromDate = from.Value;
				query = query.Where(b => b.DateInserted >= fromDate);
			}
			if (to != null)
			{
				DateTime toDate = to.Value;
				query = query.Where(b => b.DateInserted <= toDate);
			}
			return query;
		}
	}
}
