/*
 * Sets the current user's star rating for one or more books in the library database, or removes
 * it. OnCanExecute enables the command only for a writable database, a signed-in user, and either
 * a non-empty selection with no group rows or a single BookInfo. OnExecute turns the parameter
 * into a list of book ids and runs UpdateRating for each one on a BackgroundWorker, with a
 * progress task when there is more than one book. The fixed _mode picks both the score, through
 * ModeToRating, and the database operation. The MEF-imported providers are used without null
 * checks, so they must be set before either method runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Controls;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using EQATEC.Analytics.Monitor;
using Fb2Library.Entities;
using Fb2Library.Models;
using Fb2Library.Providers;
using System.ComponentModel;
using Fb2Library.Properties;

namespace Fb2Library.Commands
{
	internal class SetRatingCommand : LibraryCommand
	{
		/// <summary>
		/// Fixed at construction: Value1 to Value5 write a score, and Remove deletes the current
		/// user's grade.
		/// </summary>
		private readonly RatingLevel _mode;
		private IUserInfoProvider _userInfoProvider;
		private IConnectionProvider _connectionProvider;
		private IProgressMonitor _progressMonitor;
		private IDatabaseInfoProvider _databaseInfoProvider;
		private IAnalyticsMonitor _analyticsMonitor;

		/// <summary>
		/// Only setters are exposed, so these imports are filled by MEF composition and read back
		/// through the private fields.
		/// </summary>
		[Import(typeof (IUserInfoProvider))]
		protected IUserInfoProvider UserInfoProvider {set{_userInfoProvider = value;}}

		[Import(typeof(IConnectionProvider))]
		protected IConnectionProvider ConnectionProvider {set{_connectionProvider = value;}}

		[Import(typeof(IProgressMonitor))]
		protected IProgressMonitor ProgressMonitor {set{_progressMonitor = value;}}

		[Import(typeof(IDatabaseInfoProvider))]
		protected IDatabaseInfoProvider DatabaseInfoProvider
		{
			set
			{
				_databaseInfoProvider = value;
			}
		}

		[Import(typeof(IAnalyticsMonitor))]
		public IAnalyticsMonitor AnalyticsMonitor { set { _analyticsMonitor = value; } }

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		protected override bool OnCanExecute(object parameter)
		{
			if (_databaseInfoProvider.IsReadOnly || parameter == null)
				return false;
			// UpdateRating does nothing for Remove in compatibility mode, so the command is
			// disabled instead of silently doing nothing.
			if (_databaseInfoProvider.IsCompatibilityMode && _mode == RatingLevel.Remove)
				return false;
			// A user id of 0 or a null name means there is no current user, and grades in normal
			// mode are keyed by user.
			if (_userInfoProvider.CurrentUserId == 0 || _userInfoProvider.CurrentUserName == null)
				return false;
			// An empty collection falls through to the BookInfo cast, which fails, so the result
			// is false.
			var items = parameter as ICollection;
			if (items != null)
			{
				if (items.Count > 0)
				{
					if (items.OfType<BookViewModel>().Any(n=>n.IsGroup))
						return false;
					return true;
				}
			}
			var book = parameter as BookInfo;
			if (book != null)
				return true;
			return false;
		}

		[Localizable(false)]
		public SetRatingCommand(string name, RatingLevel mode)
			: base(name, typeof (RatingMenuCommand))
		{
			_mode = mode;
		}

		[SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "BLToolkit.Data.Linq.LinqExtensions.Value<System.String,System.Int32>(BLToolkit.Data.Linq.IValueSettable`2<0,1>,System.Linq.Expressions.Expression`1<System.Func`2<0,1>>,1)")]
		[SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "BLToolkit.Data.Linq.LinqExtensions.Value<System.String,System.Int32>(BLToolkit.Data.Linq.IValueSettable`2<0,1>,System.Linq.Expressions.Expression`1<System.Func`2<0,1>>,1)")]
		private void UpdateRating(DbManager db, BookInfo book, int score)
		{
			// Compatibility rows get no UserId, and nothing is looked up first, so each rating
			// adds a new grade row instead of replacing an earlier one.
			if (_databaseInfoProvider.IsCompatibilityMode)
			{
				switch (_mode)
				{
					default:
						return;
					case RatingLevel.Value1:
					case RatingLevel.Value2:
					case RatingLevel.Value3:
					case RatingLevel.Value4:
					case RatingLevel.Value5:
						db.GetTable<Grade>().Into().Value(g => g.BookId, book.BookId).Value(g=>g.Score, score).Insert();
						break;
				}
			}
			else
			{
				switch (_mode)
				{
					default:
						return;
					case RatingLevel.Value1:
					case RatingLevel.Value2:
					case RatingLevel.Value3:
					case RatingLevel.Value4:
					case RatingLevel.Value5:
						// This is an upsert: an existing grade for this book and user is updated,
						// and otherwise a new one is inserted.
						if (db.GetTable<Grade>().Where(definition => (definition.BookId == book.BookId) && (definition.UserId == _userInfoProvider.CurrentUserId)).Any())
							db.GetTable<Grade>().Where(definition => (definition.BookId == book.BookId) && (definition.UserId == _userInfoProvider.CurrentUserId)).Set(definition => definition.Score, score).Update();
						else
							db.GetTable<Grade>().Into().Value(g => g.BookId, book.BookId).Value(g => g.UserId, _userInfoProvider.CurrentUserId).Value(g => g.Score, score).Insert();
						break;
					case RatingLevel.Remove:
						db.GetTable<Grade>().Where(definition => (definition.BookId == book.BookId) && (definition.UserId == _userInfoProvider.CurrentUserId)).Delete();
						break;
				}
			}
		}

		/// <summary>
		/// For example, Value3 maps to 3. Remove and any other value map to 0, but UpdateRating
		/// never writes a score for those modes.
		/// </summary>
		private static int ModeToRating(RatingLevel mode)
		{
			switch (mode)
			{
				case RatingLevel.Value1:
					return 1;
				case RatingLevel.Value2:
					return 2;
				case RatingLevel.Value3:
					return 3;
				case RatingLevel.Value4:
					return 4;
				case RatingLevel.Value5:
					return 5;
				default:
					return 0;
			}
		}

		protected override void OnExecute(object parameter)
		{
			// If the parameter is neither a collection nor a BookInfo, items stays null and
			// nothing runs.
			List<BookViewModel> items=null;
			var collection = parameter as ICollection;
			if (collection != null)
			{ 
				items = new List<BookViewModel>(collection.Count);
				foreach (var item in collection)
				{
					// Elements that are not BookViewModel are dropped, so items.Count can be
					// smaller than the collection's count.
					var bookViewModel = item as BookViewModel;
					if (bookViewModel != null)
						items.Add(bookViewModel);
				}
			}
			var bookInfo = parameter as BookInfo;
			if (bookInfo != null)
			{
				// A single BookInfo becomes a one-item list holding only the BookId, so it takes
				// the single-book path below.
				items = new List<BookViewModel> {new BookViewModel {BookId = bookInfo.BookId}};
			}
			if (items != null)
			{
				_analyticsMonitor.TrackFeature("SetRating");
				_analyticsMonitor.TrackFeatureValue("BooksCount", items.Count);
				// A single book gets no progress task, no cancellation and no completion handler.
				if (items.Count == 1)
				{
					var book = items.First();
					var backgroundWorker = new BackgroundWorker
					                       	{
					                       		WorkerReportsProgress = false,
					                       		WorkerSupportsCancellation = false
					                       	};
					backgroundWorker.DoWork += (sender, args) =>
					                           	{
					                           		// Each worker run opens its own DbManager and
					                           		// disposes it when the run ends.
					                           		using (var db = _connectionProvider.CreateDbManager(_connectionProvider.ConnectionString))
					                           			UpdateRating(db, new BookInfo {BookId = book.BookId}, ModeToRating(_mode));
					                           	};
					backgroundWorker.RunWorkerAsync();
				}
				else
				{
					var backgroundWorker = new BackgroundWorker
					                       	{
					                       		WorkerReportsProgress = true,
					                       		WorkerSupportsCancellation = true
					                       	};
					// The task total is the book count, so for 10 books the token expects 10
					// steps.
					var token = _progressMonitor.BeginTask(Strings.SetRatingCommandTaskName, items.Count, true);
					backgroundWorker.DoWork += (sender, args) =>
					                           	{
					                           		var done = 0;
					                           		using (var db = _connectionProvider.CreateDbManager(_connectionProvider.ConnectionString))
					                           		{
					                           			foreach (var book in items)
					                           			{
					                           				// This check runs before each book, so books already
					                           				// updated keep their new rating when the run is
					                           				// cancelled.
					                           				if (token.CancellationPending || backgroundWorker.CancellationPending)
					                           				{
					                           					args.Cancel = true;
					                           					return;
					                           				}
					                           				UpdateRating(db, new BookInfo {BookId = book.BookId}, ModeToRating(_mode));
					                           				// The count of books done so far, not a percentage,
					                           				// is passed as the progress value; it matches the
					                           				// total of items.Count given to BeginTask, and each
					                           				// report steps the token by one book.
					                           				backgroundWorker.ReportProgress(++done);
					                           			}
					                           		}
					                           	};
					// Each report moves the token forward by one book, whatever progress value was
					// passed.
					backgroundWorker.ProgressChanged += (sender, args) => token.Step(1);
					backgroundWorker.RunWorkerCompleted += (sender, args) =>
					                                       	{
					                                       		// The token is cancelled only on cancellation or
					                                       		// error, and no other call is made here after a
					                                       		// successful run.
					                                       		if (args.Cancelled || args.Error!=null)
					                                       		{
					                                       			token.Cancel();
					                                       		}
					                                       	};
					backgroundWorker.RunWorkerAsync();
				}
			}
		}
	}
}
