/*
 * Context-menu command for the author list that opens an author's info page for editing. It is
 * enabled only on a writable database with exactly one selected row. When run, it takes the first
 * selected row bound to an Author, records the feature use, builds a relative URI from the
 * author's id and navigates there. The navigation, analytics and database services arrive through
 * property imports, so they must be set before either method runs.
 */
using Fb2Library;
using Fb2Library.Commands;
using Fb2Library.Providers;
using System;
using System.ComponentModel.Composition;
using System.Windows.Navigation;
using EQATEC.Analytics.Monitor;
using Infragistics.Windows.DataPresenter;
using Fb2Library.Entities;

[ExportCommand("AuthorList.ContextMenu", LabelTitle = "BooksByAuthors_EditAuthorInfoCommand", ResourceType = typeof(Fb2Library.Properties.Strings))]
internal sealed class EditAuthorInfoCommand : LibraryCommand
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
		// A read-only database disables the command whatever is selected.
		if (databaseInfoProvider.IsReadOnly)
		{
			return false;
		}
		SelectedRecordCollection records = parameter as SelectedRecordCollection;
		if (records != null && records.Count == 1)
		{
			return true;
		}
		return false;
	}

	protected override void OnExecute(object parameter)
	{
		SelectedRecordCollection records = parameter as SelectedRecordCollection;
		if (records == null)
		{
			return;
		}
		Author author = null;
		// Rows that are not data rows, or whose item is not an Author, are skipped; if none match,
		// nothing is tracked or navigated.
		foreach (Record record in records)
		{
			DataRecord dataRecord = record as DataRecord;
			if (dataRecord != null)
			{
				author = dataRecord.DataItem as Author;
				if (author != null)
				{
					break;
				}
			}
		}
		if (author != null)
		{
			analyticsMonitor.TrackFeature(StringTable.ejy(2004201533));
			Uri uri = new Uri(string.Format(StringTable.ejy(2004196692), author.Id), UriKind.Relative);
			navigationService.Navigate(new AuthorInfoNavigationTarget(uri, author));
		}
	}
}
