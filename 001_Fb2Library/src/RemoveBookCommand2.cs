/*
 * Deletes the selected books from library storage after the user confirms. OnCanExecute allows the
 * command only when the database is writable and the argument is either a non-empty collection or
 * a single BookInfo. OnExecute turns the argument into a DeleteContext holding a BookInfo list and
 * asks for confirmation in a task dialog. On Yes it starts a BackgroundWorker, with a DeleteJob
 * whose DoWork method is subscribed to all three worker events and whose progress token is sized
 * by the book count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Fb2Library;
using Fb2Library.Commands;
using Fb2Library.Dialogs;
using Fb2Library.EventBroker;
using Fb2Library.Entities;
using Fb2Library.Properties;
using Fb2Library.Providers;
using Fb2Library.Services;

internal sealed partial class RemoveBookCommand2 : LibraryCommand
{
	/// <summary>
	/// Imported properties are filled in by composition, and the private getter keeps reads inside
	/// this class.
	/// </summary>
	[Import(typeof (Fb2Library.Providers.IServiceProvider))]
	protected Fb2Library.Providers.IServiceProvider Provider { set; private get; }

	[Import(typeof (EQATEC.Analytics.Monitor.IAnalyticsMonitor))]
	protected EQATEC.Analytics.Monitor.IAnalyticsMonitor AnalyticsMonitor { set; private get; }

	[Import("MainWindow", typeof (Window))]
	protected Window MainWindow { set; private get; }

	[Import(typeof (IDatabaseInfoProvider))]
	protected IDatabaseInfoProvider DatabaseInfoProvider { set; private get; }

	[Import(typeof (IProgressMonitor))]
	protected IProgressMonitor ProgressMonitor { set; private get; }

	[Import(typeof (IEventAggregator))]
	protected IEventAggregator EventAggregator { set; private get; }

	#region LibraryCommand Members

	/// <summary>
	/// A non-empty collection passes here even if it holds no BookInfo items. In that case
	/// OnExecute finds an empty list and returns without doing anything.
	/// </summary>
	protected override Boolean OnCanExecute(Object obj)
	{
		if (DatabaseInfoProvider.IsReadOnly)
		{
			return false;
		}

		var books = obj as ICollection;
		if (books != null)
		{
			if (books.Count > 0)
			{
				return true;
			}
		}

		var book1 = obj as BookInfo;
		if (book1 != null)
		{
			return true;
		}

		return false;
	}

	// конвертирует в тип List<BookInfo>
	private static void ConvertToFb2FileList(DeleteContext context, Object obj)
	{
		// Only BookInfo items are kept. For example, a collection of three items with two BookInfo
		// entries gives a list of two with capacity three. If the argument matches neither type,
		// Books is left as the caller set it.
		var books = obj as ICollection;
		if (books != null)
		{
			context.Books = new List<BookInfo>(books.Count);
			context.Books.AddRange(books.OfType<BookInfo>());
		}

		var book1 = obj as BookInfo;
		if (book1 != null)
		{
			context.Books = new List<BookInfo>() {book1};
		}
	}

	protected override void OnExecute(Object obj)
	{
		var context = new DeleteContext();
		context.Command = this;
		context.Storage = Provider.Storage;
		// Without storage the command ends quietly, before any dialog is shown.
		if (context.Storage == null)
		{
			return;
		}

		// Books is cleared so that an argument of neither type shows up as null in the check
		// below.
		context.Books = null; // обнуляет список книг
		ConvertToFb2FileList(context, obj);

		if (context.Books == null || context.Books.Count <= 0)
		{
			return;
		}

		AnalyticsMonitor.TrackFeature(StringTable.Get(2004204137));

		// текст вопроса
		var msg = context.Books.Count > 1 ? Strings.RemoveBookCommand_BooksQuestion : Strings.LibraryCommand_BookQuestion;

		// заголовок области
		var mainMsg = context.Books.Count > 1 ? Strings.RemoveBookCommand_ShowMsgBoxMessageManyBooks : Strings.RemoveBookCommand_ShowMsgBoxMessageOneBook;

		var taskDialog = new TaskDialog
			{
				Title = Strings.Information,
				Header = mainMsg,
				Content =
					new TextBlock(new Run(msg))
						{
							TextWrapping = TextWrapping.Wrap
						},
				Owner = MainWindow,
				MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Question),
				Buttons =
				{
					new TaskDialogButtonData(TaskDialogButtons.Yes, Strings.RemoveBookCommand_ShowMsgBoxMessageButton, null),
					new TaskDialogButtonData(TaskDialogButtons.Cancel, true)
				}
			};
		taskDialog.Show();

		// Any result other than Yes, including Cancel, leaves the books untouched.
		if (taskDialog.Result.StandardButton == TaskDialogButtons.Yes)
		{
			var job = new DeleteJob();
			job.Context = context;
			job.Worker = new BackgroundWorker
				{
					WorkerReportsProgress = true,
					WorkerSupportsCancellation = true
				};
			job.Worker.DoWork += job.DoWork;
			// The token is created before the worker starts, so the job can report against a total
			// equal to the number of books.
			job.Token = ProgressMonitor.BeginTask(Strings.RemoveBookCommand_DeleteTaskName, context.Books.Count, true);
			job.Worker.ProgressChanged += job.DoWork;
			job.Worker.RunWorkerCompleted += job.DoWork;
			job.Worker.RunWorkerAsync();
		}
	}

	#endregion

	/// <summary>
	/// Carries everything the background job needs. It includes the command itself, which lets the
	/// job reach the command's imported services.
	/// </summary>
	private sealed class DeleteContext
	{
		public IStorageService Storage;
		public List<BookInfo> Books;
		public RemoveBookCommand2 Command;
	}

	private sealed partial class DeleteJob
	{
		/// <summary>
		/// These fields are assigned before RunWorkerAsync is called.
		/// </summary>
		public DeleteContext Context;
		public BackgroundWorker Worker;
		public ITaskToken Token;
	}
}
