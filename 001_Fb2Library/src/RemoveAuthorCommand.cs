/*
 * Deletes an author from the author-list context menu after the user confirms in a task dialog.
 * Its services arrive through MEF property imports, and they must all be set before CanExecute or
 * Execute runs. CanExecute requires a writable database, an authorized owner, and a first selected
 * row that is not an alias. Execute gathers the selected Author items, asks whether to remove
 * files and books, and on Delete starts the asynchronous delete under a progress task. That task
 * is ended on the UI thread when the delete finishes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Fb2Library;
using Fb2Library.Commands;
using Fb2Library.Dialogs;
using Fb2Library.Entities;
using Fb2Library.Models;
using Fb2Library.Properties;
using Fb2Library.Providers;
using Fb2Library.Services;
using EQATEC.Analytics.Monitor;
using Infragistics.Windows.DataPresenter;
using IServiceProvider = Fb2Library.Providers.IServiceProvider;

[ExportCommand(
    "AuthorList.ContextMenu",
    ResourceType = typeof(Strings),
    LabelTitle = "BooksByAuthors_RemoveAuthorCommand",
    AfterCommand = "MarkAuthorAsSynonymCommand",
    BeginGroup = true,
    SmallImageSource = "/Images/cross.png" )]
sealed partial class RemoveAuthorCommand : LibraryCommand
{
    IServiceProvider m_Provider;
    IAnalyticsMonitor m_AnalyticsMonitor;
    Window m_MainWindow;
    IDatabaseInfoProvider m_DatabaseInfoProvider;
    IUserInfoProvider m_UserInfoProvider;
    IProgressMonitor m_ProgressMonitor;
    IAuthorInfoService m_AuthorInfoService;

    [Import( typeof( IServiceProvider ) )]
    protected IServiceProvider Provider
    {
        set { m_Provider = value; }
    }

    [Import( typeof( IAnalyticsMonitor ) )]
    protected IAnalyticsMonitor AnalyticsMonitor
    {
        set { m_AnalyticsMonitor = value; }
    }

    [Import( "MainWindow", typeof( Window ) )]
    protected Window MainWindow
    {
        set { m_MainWindow = value; }
    }

    [Import( typeof( IDatabaseInfoProvider ) )]
    protected IDatabaseInfoProvider DatabaseInfoProvider
    {
        set { m_DatabaseInfoProvider = value; }
    }

    [Import( typeof( IUserInfoProvider ) )]
    protected IUserInfoProvider UserInfoProvider
    {
        set { m_UserInfoProvider = value; }
    }

    [Import( typeof( IProgressMonitor ) )]
    protected IProgressMonitor ProgressMonitor
    {
        set { m_ProgressMonitor = value; }
    }

    [Import( typeof( IAuthorInfoService ) )]
    protected IAuthorInfoService AuthorInfoService
    {
        set { m_AuthorInfoService = value; }
    }

    protected override bool OnCanExecute( object parameter )
    {
        if( m_DatabaseInfoProvider.IsReadOnly )
            return false;

        if( !m_UserInfoProvider.IsAuthorized )
            return false;

        if( !m_UserInfoProvider.IsOwner )
            return false;

        // These for loops that reset their variable to null act as scoped null checks, so each
        // body runs at most once.
        for( var records = parameter as SelectedRecordCollection; records != null; records = null )
        {
            // Only the first DataRecord of the selection decides whether the command is enabled.
            for( var record = records.OfType<DataRecord>().FirstOrDefault(); record != null; record = null )
            {
                for( var model = record.DataItem as AuthorViewModel; model != null; model = null )
                    return !model.IsAlias;
            }
        }

        return false;
    }

    protected override void OnExecute( object parameter )
    {
        var storageService = m_Provider.Storage;
        if( storageService == null )
            return;

        ICollection<Author> authors = null;
        // If the parameter is not a SelectedRecordCollection, authors stays null and the method
        // does nothing.
        for( var selection = parameter as SelectedRecordCollection; selection != null; selection = null )
        {
            authors = new List<Author>();
            foreach( var row in selection )
            {
                for( var record = row as DataRecord; record != null; record = null )
                {
                    // Rows whose data item is not an Author are skipped, so a selection with no
                    // Author rows also ends with nothing done.
                    var author = record.DataItem as Author;
                    if( author != null )
                    {
                        authors.Add( author );
                    }
                }
            }
        }

        if( authors != null && authors.Count > 0 )
        {
            m_AnalyticsMonitor.TrackFeature( "Command.RemoveAuthors" );


            var panel = new StackPanel()
                {
                    Orientation = Orientation.Vertical,
                };
            panel.Children.Add( new TextBlock( new Run( Strings.RemoveAuthorCommand_DeleteAuthorConfirmation ) )
                {
                    TextWrapping = TextWrapping.Wrap,
                } );

            var innerPanel = new StackPanel()
                {
                    Orientation = Orientation.Vertical,
                    Margin = new Thickness( 0, 20, 0, 0 ),
                };

            var cbRemoveFiles = new CheckBox()
                {
                    Margin = new Thickness( 0, 2, 0, 2 ),
                    Content = new TextBlock( new Run( Strings.RemoveBookCommand_RemoveFilesCheckbox ) )
                    {
                        TextWrapping = TextWrapping.Wrap,
                    }
                };
            // The remove-files box appears only for external storage. Otherwise it is never shown,
            // keeps its unchecked default, and removeFiles ends up false.
            if( storageService.IsExternal )
                innerPanel.Children.Add( cbRemoveFiles );

            var cbDeleteBooks = new CheckBox()
                {
                    Margin = new Thickness( 0, 2, 0, 2 ),
                    Content = new TextBlock( new Run( Strings.RemoveAuthorCommand_DeleteAllBooksCheckbox ) )
                    {
                        TextWrapping = TextWrapping.Wrap,
                    }
                };
            innerPanel.Children.Add( cbDeleteBooks );

            panel.Children.Add( innerPanel );

            var dlg = new TaskDialog
            {
                Title = "Delete confirmation",
                Header = Strings.RemoveAuthorCommand_DeleteAuthorHeader,
                Content = panel,
                Owner = m_MainWindow,
                MainIcon = TaskDialogIconConverter.ConvertFrom( TaskDialogIcon.Warning ),
                MaxWidth = 450,
            };
            dlg.Buttons.Add( new TaskDialogButtonData( TaskDialogButtons.Delete, Strings.RemoveAuthorCommand_DeleteButtonHeader, null ) );
            dlg.Buttons.Add( new TaskDialogButtonData( TaskDialogButtons.Cancel, true ) );

            dlg.Show();

            if( dlg.Result.StandardButton == TaskDialogButtons.Delete )
            {
                var state = new RemoveAuthorState();
                state.owner = this;
                // Only the first selected author is passed to the service, even when several rows
                // were gathered.
                var author = authors.First();
                // The ?? false maps a null, indeterminate check state to false.
                var removeFiles = cbRemoveFiles.IsChecked ?? false;
                var deleteBooks = cbDeleteBooks.IsChecked ?? false;

                // The progress task is declared with 100 steps, and the token is kept in the state
                // object so the continuation can end it.
                state.taskToken = m_ProgressMonitor.BeginTask( Strings.RemoveAuthorCommand_DeleteTaskName, 100, false );
                // The scheduler is captured on the calling thread, which makes the continuation
                // run there.
                var context = System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext();
                var task = m_AuthorInfoService.DeleteAuthor( state.taskToken, author.Id, removeFiles, deleteBooks );
                // ContinueWith with no options runs on success, on failure and on cancellation
                // alike.
                task.ContinueWith( state.OnDeleteCompleted, context );
            }
        }
    }

    sealed partial class RemoveAuthorState
    {
        public ITaskToken taskToken;
        public RemoveAuthorCommand owner;

        /// <summary>
        /// Runs on the UI thread once the delete has ended, whether it succeeded or failed.
        /// </summary>
        public void OnDeleteCompleted( System.Threading.Tasks.Task task )
        {
            taskToken.EndTask();
        }
    }
}
