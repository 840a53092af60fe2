/*
 * Context-menu command for the book list, placed between the read and save-to-disk commands, that
 * opens a book's info page for editing. The enable check and the run read the parameter
 * differently: enabling needs a collection of exactly one item holding a BookViewModel that is not
 * a group, while running treats the parameter as a sequence of BookInfo and uses its first entry.
 */
using Fb2Library;
using Fb2Library.Commands;
using Fb2Library.Models;
using Fb2Library.Providers;
using System;
using System.Linq;
using System.ComponentModel.Composition;
using System.Collections;
using System.Windows.Navigation;
using EQATEC.Analytics.Monitor;
using Fb2Library.Entities;
using System.Collections.Generic;

[ExportCommand("BookListControl.ContextMenu", LabelTitle = "BookListControl_EditBookInfoCommand", AfterCommand = "ReadBookCommand", BeforeCommand = "SaveToDiskCommand", ResourceType = typeof(Fb2Library.Properties.Strings))]
internal sealed class EditBookInfoCommand : LibraryCommand
{
	private NavigationService navigationService;
	private IAnalyticsMonitor analyticsMonitor;
	private IDatabaseInfoProvider databaseInfoProvider;
	[Import(typeof(NavigationService))]
	protected NavigationService NavigationService
	{
		set
		{
			navigationService = value;
		}
	}

	[Import(typeof(IAnalyticsMonitor))]
	public IAnalyticsMonitor AnalyticsMonitor
	{
		set
		{
			analyticsMonitor = value;
		}
	}

	[Import(typeof(IDatabaseInfoProvider))]
	protected IDatabaseInfoProvider DatabaseInfoProvider
	{
		set
		{
			databaseInfoProvider = value;
		}
	}

	protected override bool OnCanExecute(object parameter)
	{
		if (databaseInfoProvider.IsReadOnly)
		{
			return false;
		}
		ICollection items = parameter as ICollection;
		// Example: a single selected group row gives false, because the filter drops groups and
		// FirstOrDefault returns null.
		if (items != null && items.Count == 1 && items.OfType<BookViewModel>().FirstOrDefault(book => !book.IsGroup) != null)
		{
			return true;
		}
		return false;
	}

	protected override void OnExecute(object parameter)
	{
		IEnumerable<BookInfo> books = parameter as IEnumerable<BookInfo>;
		if (books == null)
		{
			return;
		}
		// An empty sequence yields null, so no tracking or navigation happens.
		BookInfo book = books.FirstOrDefault();
		if (book != null)
		{
			analyticsMonitor.TrackFeature(StringTable.ejy(2004201564));
			Uri uri = new Uri(string.Format(StringTable.ejy(2004201659), book.BookId), UriKind.Relative);
			navigationService.Navigate(new BookNavigationTarget2(uri, book));
		}
	}
}
