/*
 * Removes one or more books from the library as a command exported through MEF. OnCanExecute
 * allows it only when the database is writable and the user is authorized with edit rights. The
 * parameter must also be a single BookInfo or a non-empty collection with no group rows. OnExecute
 * turns the parameter into a list and asks for confirmation in a task dialog, then deletes the
 * books one by one on a BackgroundWorker. For each book it publishes a BookRemovedEvent and, if
 * asked, deletes the book's file, stepping a progress-monitor task token as it goes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Linq;
using Fb2Library;
using Fb2Library.Commands;
using Fb2Library.Dialogs;
using Fb2Library.Entities;
using Fb2Library.Events;
using Fb2Library.Models;
using Fb2Library.Properties;
using Fb2Library.Providers;
using Fb2Library.Services;

using EQATEC.Analytics.Monitor;

/// <summary>
/// Every dependency arrives through a setter-only MEF import, so the fields stay null until
/// composition fills them, and both overrides assume it has.
/// </summary>
[Export(typeof(RemoveBookCommand))]
internal sealed class RemoveBookCommand : LibraryCommand
{
  private Fb2Library.Providers.IServiceProvider provider;
  private IConnectionProvider conProvider;
  private IAnalyticsMonitor monitor;
  private Window window;
  private IDatabaseInfoProvider dbInfo;
  private IUserInfoProvider userInfo;
  private IProgressMonitor progress;
  private Fb2Library.EventBroker.IEventAggregator eventAggr;

  #region Imports

  [Import(typeof(Fb2Library.Providers.IServiceProvider))]
  protected Fb2Library.Providers.IServiceProvider Provider
  {
    set { provider = value; }
  }

  [Import(typeof(IConnectionProvider))]
  protected IConnectionProvider ConnectionProvider
  {
    set { conProvider = value; }
  }

  [Import(typeof(IAnalyticsMonitor))]
  protected IAnalyticsMonitor AnalyticsMonitor
  {
    set { monitor = value; }
  }

  [Import("MainWindow", typeof(Window))]
  protected Window MainWindow
  {
    set { window = value; }
  }

  [Import(typeof(IDatabaseInfoProvider))]
  protected IDatabaseInfoProvider DatabaseInfoProvider
  {
    set { dbInfo = value; }
  }

  [Import(typeof(IUserInfoProvider))]
  protected IUserInfoProvider UserInfoProvider
  {
    set { userInfo = value; }
  }

  [Import(typeof(IProgressMonitor))]
  protected IProgressMonitor ProgressMonitor
  {
    set { progress = value; }
  }

  [Import(typeof(Fb2Library.EventBroker.IEventAggregator))]
  protected Fb2Library.EventBroker.IEventAggregator EventAggregator
  {
    set { eventAggr = value; }
  }

  #endregion

  protected override bool OnCanExecute(object param)
  {
    if (dbInfo.IsReadOnly)
    {
      return false;
    }

    if (!userInfo.IsAuthorized)
    {
      return false;
    }

    if (!userInfo.CanEdit)
    {
      return false;
    }

    // A non-empty collection passes unless it holds a group row. An empty collection falls through
    // to the BookInfo test, fails it, and ends at false.
    ICollection coll = param as ICollection;
    if (coll != null && coll.Count > 0)
    {
      // Can not remove group item.
      return !coll.OfType<BookViewModel>().Any(a => a.IsGroup);
    }

    BookInfo book = param as BookInfo;
    if (book != null)
    {
      return true;
    }

    return false;
  }

  protected override void OnExecute(object param)
  {
    IStorageService storage = provider.Storage;
    if (storage == null)
      return;

    List<BookInfo> books = null;

    // Only BookInfo elements are kept and any others are dropped. If the parameter is also a
    // BookInfo, the single-book list below replaces this one.
    ICollection coll = param as ICollection;
    if (coll != null)
    {
      books = new List<BookInfo>(coll.Count);
      books.AddRange(coll.OfType<BookInfo>());
    }

    BookInfo book = param as BookInfo;
    if (book != null)
    {
      books = new List<BookInfo>() { book };
    }

    // With nothing to remove there is no dialog and no analytics call.
    if (books == null || books.Count == 0)
      return;

    monitor.TrackFeature("Remove.Remove");

    string message = books.Count > 1 ? Strings.RemoveBookCommand_DeleteBooksConfirmation : Strings.RemoveBookCommand_DeleteBookConfirmation;
    string header = books.Count > 1 ? Strings.RemoveBookCommand_DeleteBooksHeader : Strings.RemoveBookCommand_DeleteBookHeader;

    StackPanel panel = new StackPanel();
    panel.Orientation = Orientation.Vertical;

    // The checkbox is always built so that it can be read after the dialog. When storage is not
    // external it is never shown and stays unchecked, so no files are deleted.
    CheckBox rm_file = new CheckBox()
    {
      Content = new TextBlock(new Run(string.Format(Strings.RemoveBookCommand_RemoveFilesCheckbox))) {  TextWrapping = TextWrapping.Wrap },
      Margin = new Thickness(0, 20, 0, 0),
    };

    panel.Children.Add(new TextBlock(new Run(message)) { TextWrapping = TextWrapping.Wrap });
    if (storage.IsExternal)
    {
      panel.Children.Add(rm_file);
    }

    TaskDialog td = new TaskDialog
    {
      Title = "Fb2Library",
      Header = header,
      Content = panel,
      Owner = window,
      MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Warning),
    };

    td.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Yes, Strings.RemoveBookCommand_DeleteButtonHeader, null));
    td.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.No, true));

    td.Show();

    // Any result but Yes, including closing the dialog, cancels without touching anything.
    if (td.Result.StandardButton != TaskDialogButtons.Yes)
    {
      return;
    }

    bool remove_files = rm_file.IsChecked ?? false;
    BackgroundWorker worker = new BackgroundWorker();
    worker.WorkerReportsProgress = true;
    worker.WorkerSupportsCancellation = true;
    // The token is captured by DoWork here but assigned before RunWorkerAsync, so the worker sees
    // a non-null token.
    ITaskToken token = null;
    worker.DoWork += new DoWorkEventHandler(delegate(object s, DoWorkEventArgs e)
    {
      int count = 0;
      foreach (var item in books)
      {
        if (token.CancellationPending)
        {
          break;
        }

        // The book's author and series links, read before it goes, tell the pages whose counts drop.
        int[][] links;
        using (BLToolkit.Data.DbManager db = conProvider.CreateDbManager(conProvider.ConnectionString))
        {
          // These links must be read before DeleteBook, since the event needs them after the book
          // is gone; links[0] and links[1] are passed on as the two link arrays.
          links = DataAccessBase.BookLinks(db, item.BookId);
        }

        storage.DeleteBook(item);
        eventAggr.GetEvent<BookRemovedEvent>().Publish(new BookRemovedEventArgs(item.BookId, links[0], links[1]));

        if (remove_files)
        {
          XElement element = item.Description.StoreElement;
          if (element != null)
          {
            XAttribute href = element.Attribute("href");
            if (href != null)
            {
              // A failed file delete is only written to the console and the loop moves on to the
              // next book.
              try
              {
                File.Delete(href.Value);
              }
              catch (Exception ex)
              {
                Console.WriteLine(ex.Message);
              }
            }
          }
        }

        // The post-increment reports the index of the book just handled: the third book reports 2,
        // which ProgressChanged uses as an index into books rather than as a percentage.
        worker.ReportProgress(count++);
      }
    });

    token = progress.BeginTask(Strings.RemoveBookCommand_DeleteTaskName, books.Count, true);

    worker.ProgressChanged += new ProgressChangedEventHandler(delegate(object s, ProgressChangedEventArgs e)
    {
      token.Step(1);
      token.CurrentOperation = books[e.ProgressPercentage].Description.BookTitle;
    });

    // This runs after the loop ends, whether it finished, broke on cancellation or threw, so the
    // task is always closed.
    worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object s, RunWorkerCompletedEventArgs e)
    {
      token.EndTask();
    });

    worker.RunWorkerAsync();
  }
}
