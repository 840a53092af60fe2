/*
 * Opens, from the import log's context menu, the library copy of the book selected in an import
 * view. OnCanExecute enables it only when the view carries book info that storage reports as
 * present. OnExecute looks up the MIME type of the book's extension, takes the configured open
 * action for that type or a default built from the type, and either navigates to the internal
 * viewer or hands the book to an archive scan command with a shell verb or a user menu command.
 * The services are set only through MEF property imports.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using System.Windows.Navigation;
using EQATEC.Analytics.Monitor;
using Fb2Library.Commands;
using Fb2Library.Config;
using Fb2Library.Entities;
using Fb2Library.Import;
using Fb2Library.Services;

[Fb2Library.ExportCommand("ProcessLog.ContextMenu", LabelTitle = "ImportView_OpenLibraryBookCommand", ResourceType = typeof(Fb2Library.Properties.Strings))]
internal sealed class OpenLibraryBookCommand : LibraryCommand
{
    private Fb2Library.Providers.IServiceProvider serviceProvider;
    private NavigationService navigationService;
    private IAnalyticsMonitor analyticsMonitor;
    private IMimeDatabase mimeDatabase;
    private IConfigManager configManager;
    /// <summary>
    /// Created and composed in the constructor so that its own imports are filled before OnExecute
    /// uses it.
    /// </summary>
    private readonly ICommand archiveScanCommand;

    public OpenLibraryBookCommand() : base(StringTable.ejy(2004205262), typeof(Fb2Library.ImportView))
    {
        archiveScanCommand = new ArchiveScanCommand();
        Fb2Library.App.ComposePart(archiveScanCommand);
    }

    [Import(typeof(Fb2Library.Providers.IServiceProvider))]
    protected Fb2Library.Providers.IServiceProvider Provider { set { serviceProvider = value; } }

    [Import(typeof(NavigationService))]
    protected NavigationService NavigationService { set { navigationService = value; } }

    [Import(typeof(IAnalyticsMonitor))]
    public IAnalyticsMonitor AnalyticsMonitor { set { analyticsMonitor = value; } }

    [Import(typeof(IMimeDatabase))]
    protected IMimeDatabase MimeDatabase { set { mimeDatabase = value; } }

    [Import(typeof(IConfigManager))]
    protected IConfigManager Manager { set { configManager = value; } }

    protected override bool OnCanExecute(object parameter)
    {
        var importView = parameter as IImportView;
        if (importView != null)
        {
            var briefBookInfo = importView.LibraryBookInfo;
            if (briefBookInfo != null && briefBookInfo.BookInfo != null)
                if (serviceProvider.Storage.IsBookExists(briefBookInfo.BookInfo))
                    return true;
        }

        return false;
    }

    protected override void OnExecute(object parameter)
    {
        var importView = parameter as IImportView;
        if (importView != null)
        {
            var briefBookInfo = importView.LibraryBookInfo;
            if (briefBookInfo != null && briefBookInfo.BookInfo != null)
            {
                analyticsMonitor.TrackFeature(StringTable.ejy(2004204835));

                var bookInfo = briefBookInfo.BookInfo;

                // With no extension or an unknown type, mimeType stays null and the command does
                // nothing after the analytics call.
                IMimeType mimeType = null;
                if (!string.IsNullOrEmpty(bookInfo.Extension))
                    mimeType = mimeDatabase.GetFileType(bookInfo.Extension);

                if (mimeType != null)
                {
                    var mimeTypesConfig = configManager.GetConfigSection<MimeTypesConfigSection>(StringTable.ejy(2004204813));

                    // Configuration entries are keyed by MIME type name; a type with no entry gets
                    // defaults taken from the type itself.
                    var mimeEntry = mimeTypesConfig.ContentTypes[mimeType.Name];
                    if (mimeEntry == null)
                        mimeEntry = MimeTypeElement.CreateFromMimeType(mimeType);

                    if (mimeEntry.Action == MimeTypeOpenAction.OpenInInternalViewer)
                    {
                        // The relative viewer address comes from a format string in the string
                        // table with the book id filled in.
                        var destinationUri = new Uri(string.Format(StringTable.ejy(2004204829), bookInfo.BookId), UriKind.Relative);
                        navigationService.Navigate(new BookNavigationTarget2(destinationUri, bookInfo));
                    }
                    else if (mimeEntry.Action == MimeTypeOpenAction.OpenUsingShellExecute)
                    {
                        // For shell execution the book goes to the archive scan command with
                        // settings that use the entry's verb and set the delete-on-exit and
                        // ignore-changes flags.
                        var startInfo = new ExportActionElement();
                        startInfo.UseShellExecute = true;
                        startInfo.Verb = mimeEntry.Verb;
                        startInfo.DeleteOnExit = true;
                        startInfo.IgnoreChanges = true;

                        archiveScanCommand.Execute(new BookSelectionArgs(startInfo, new BookInfo[] { bookInfo }));
                    }
                    else if (mimeEntry.Action == MimeTypeOpenAction.OpenUsingUserCommand)
                    {
                        var userMenuConfig = configManager.GetConfigSection<UserMenuConfigSection>(StringTable.ejy(2004196821));
                        // A command id that is absent from the user menu section leaves the click
                        // with no effect.
                        var userMenuEntry = userMenuConfig.Items[mimeEntry.CommandId];
                        if (userMenuEntry != null)
                            archiveScanCommand.Execute(new BookSelectionArgs(userMenuEntry, new BookInfo[] { bookInfo }));
                    }
                }
            }
        }
    }
}
