/*
 * Opens the source file of the document selected in an import view. OnCanExecute requires exactly
 * one selected document entry with a non-empty source name, taken from the ImportTask or, for
 * other entries, from the view's source book info. OnExecute resolves that name through the
 * virtual file system and picks the configured MIME open action. It then either navigates to the
 * internal viewer or starts an external process: a file inside a layered file system is first
 * copied out to a registered temp file, while a local file is used in place. Temp file release is
 * tied to the process's Exited event.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Windows.Navigation;
using EQATEC.Analytics.Monitor;
using Fb2Library.Commands;
using Fb2Library.Config;
using Fb2Library.Import;
using Fb2Library.Services;
using VirtualFileSystem;
using VirtualFileSystem.Provider;
using VirtualFileSystem.Provider.Local;
using Path = System.IO.Path;

[Fb2Library.ExportCommand("ProcessLog.ContextMenu", LabelTitle = "ImportView_OpenSourceBookCommand", AfterCommand = "OpenLibraryBookCommand", ResourceType = typeof(Fb2Library.Properties.Strings))]
internal sealed class OpenSourceBookCommand : LibraryCommand
{
    private NavigationService navigationService;
    private IAnalyticsMonitor analyticsMonitor;
    private IConfigManager configManager;
    private ITempFileManager tempFileManager;
    private IFileSystemManager fileSystemManager;
    private IMimeDatabase mimeDatabase;

    [Import(typeof(NavigationService))]
    protected NavigationService NavigationService { set { navigationService = value; } }

    [Import(typeof(IAnalyticsMonitor))]
    public IAnalyticsMonitor AnalyticsMonitor { set { analyticsMonitor = value; } }

    [Import(typeof(ITempFileManager))]
    protected ITempFileManager TempFileManager { set { tempFileManager = value; } }

    [Import(typeof(IFileSystemManager))]
    protected IFileSystemManager Manager { set { fileSystemManager = value; } }

    [Import(typeof(IConfigManager))]
    protected IConfigManager ConfigManager { set { configManager = value; } }

    [Import(typeof(IMimeDatabase))]
    protected IMimeDatabase MimeDatabase { set { mimeDatabase = value; } }

    protected override bool OnCanExecute(object parameter)
    {
        var importView = parameter as IImportView;
        if (importView != null)
        {
            ImportTask entry = null;
            var docEntry = importView.SelectedDocumentEntry;

            // No entry, or more than one selected item, disables the command even when one entry
            // is focused.
            if (docEntry == null || importView.SelectedItems.Count > 1)
                return false;
            entry = docEntry as ImportTask;

            if (entry == null)
            {
                var briefBookInfo = importView.SourceBookInfo;
                if (briefBookInfo != null && !string.IsNullOrEmpty(briefBookInfo.FileName))
                    return true;
            }
            else if (!string.IsNullOrEmpty(entry.NameURI))
                return true;
        }

        return false;
    }

    protected override void OnExecute(object parameter)
    {
        var importView = parameter as IImportView;
        if (importView != null)
        {
            IFileName fileName = null;

            var docEntry = importView.SelectedDocumentEntry as ImportTask;

            // ImportTask takes precedence over SourceBookInfo here, in the same order as in
            // OnCanExecute.
            if (docEntry != null)
                fileName = fileSystemManager.ResolveURI(docEntry.NameURI);
            else
            {
                var briefBookInfo = importView.SourceBookInfo;
                if (briefBookInfo != null)
                {
                    fileName = fileSystemManager.ResolveURI(briefBookInfo.FileName);
                }
            }

            if (fileName != null)
            {
                analyticsMonitor.TrackFeature(StringTable.ejy(2004204887));

                IMimeType mimeType = null;
                // Without an extension or a known MIME type nothing happens past the analytics
                // call.
                if (!string.IsNullOrEmpty(fileName.Extension))
                    mimeType = mimeDatabase.GetFileType(fileName.Extension);

                if (mimeType != null)
                {
                    var mimeTypesConfig = configManager.GetConfigSection<MimeTypesConfigSection>(StringTable.ejy(2004204813));

                    var mimeEntry = mimeTypesConfig.ContentTypes[mimeType.Name];
                    if (mimeEntry == null)
                        mimeEntry = MimeTypeElement.CreateFromMimeType(mimeType);

                    if (mimeEntry.Action == MimeTypeOpenAction.OpenInInternalViewer)
                    {
                        // The internal viewer is addressed by the file's URI inserted into a
                        // format string from the string table, and the URI also travels with the
                        // navigation target.
                        var navigateUri = new Uri(string.Format(StringTable.ejy(2004204829), fileName.URI), UriKind.Relative);
                        navigationService.Navigate(new BookNavigationTarget2(navigateUri, fileName.URI));
                    }
                    else if (mimeEntry.Action == MimeTypeOpenAction.OpenUsingShellExecute || mimeEntry.Action == MimeTypeOpenAction.OpenUsingUserCommand)
                    {
                        string tempFileLocation = null;
                        ITempFile tempFile = null;

                        // A layered name points inside another file system, so an external program
                        // cannot open it directly; the file is replicated to a local path and that
                        // path is registered with the temp file manager.
                        if (fileName is LayeredFileName)
                        {
                            var file = fileSystemManager.ResolveFile(fileName.URI);
                            try
                            {
                                var fileSystem = file.FileSystem;
                                try
                                {
                                    var tempFileInfo = fileSystem.ReplicateFile(file, Selectors.SelectSelf);
                                    tempFileLocation = tempFileInfo.FullName;
                                    tempFile = tempFileManager.RegisterFile(tempFileLocation);
                                }
                                finally
                                {
                                    // Closing the file system and then the file in finally blocks
                                    // releases both even when replication throws.
                                    fileSystemManager.CloseFileSystem(fileSystem);
                                }
                            }
                            finally
                            {
                                file.Close();
                            }
                        }
                        else if (fileName is LocalFileName)
                        {
                            var file = fileSystemManager.ResolveFile(fileName.URI);
                            try
                            {
                                file.Refresh();
                                // A local file needs no copy: its own path is used and no temp
                                // file is registered, so the Exited handler has nothing to
                                // release.
                                var tempFileInfo = ((LocalFile)file).getLocalFile();
                                tempFileLocation = tempFileInfo.FullName;
                            }
                            finally
                            {
                                file.Close();
                            }
                        }

                        var processStartInfo = new ProcessStartInfo();
                        if (mimeEntry.Action == MimeTypeOpenAction.OpenUsingUserCommand)
                        {
                            // A command id absent from the user menu section ends the call before
                            // any process starts.
                            var userMenuConfig = configManager.GetConfigSection<UserMenuConfigSection>(StringTable.ejy(2004196821));
                            var userMenuEntry = userMenuConfig.Items[mimeEntry.CommandId];
                            if (userMenuEntry == null)
                                return;

                            var parameters = userMenuEntry.Parameters;
                            if (!string.IsNullOrEmpty(parameters))
                            {
                                // Three placeholders from the string table are replaced with the
                                // full path, the file name and the name without extension; for a
                                // temp path ending in "book.fb2" the last two become "book.fb2"
                                // and "book".
                                parameters = parameters.Replace(StringTable.ejy(2004204976), Path.GetFullPath(tempFileLocation));
                                parameters = parameters.Replace(StringTable.ejy(2004204985), Path.GetFileName(tempFileLocation));
                                parameters = parameters.Replace(StringTable.ejy(2004204942), Path.GetFileNameWithoutExtension(Path.GetFileName(tempFileLocation)));
                            }

                            processStartInfo.FileName = userMenuEntry.Application;
                            processStartInfo.Arguments = parameters ?? String.Empty;
                            processStartInfo.WorkingDirectory = userMenuEntry.WorkingDirectory ?? String.Empty;
                            // User commands run the configured application directly rather than
                            // through the shell, with empty strings standing in for null arguments
                            // or working directory.
                            processStartInfo.UseShellExecute = false;
                        }
                        else
                        {
                            // Shell execution opens the file itself with the configured verb,
                            // letting the system choose the handler.
                            processStartInfo.FileName = tempFileLocation;
                            processStartInfo.Verb = mimeEntry.Verb;
                            processStartInfo.UseShellExecute = true;
                        }

                        var process = new Process();
                        process.StartInfo = processStartInfo;
                        // Events must be enabled before Start for Exited to fire; the handler then
                        // releases the temp file once the started process ends.
                        process.EnableRaisingEvents = true;
                        process.Exited += delegate { if (tempFile != null) tempFile.Release(); };
                        process.Start();
                    }
                }
            }
        }
    }
}
