/*
 * Queues every selected book that has a file path for download, and allows this only while the
 * network status provider reports Online. MEF fills the download manager, main window, composition
 * container and network status provider through write-only properties. OnCanExecute and OnExecute
 * apply the same filter to the parameter collection. The first book opens a download token and the
 * remaining books join it. A status dialog composed through the container then shows that token.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows;
using Fb2Library.Commands;
using Fb2Library.Dialogs;
using Fb2Library.Entities;
using Fb2Library.Providers;
using Fb2Library.Services;
using System;
using System.Collections;
using System.Collections.Generic;

[Export(typeof(DownloadSelectedBooksCommand))]
sealed class DownloadSelectedBooksCommand : LibraryCommand
{
    private Window win;
    private IDownloadManager downloadManager;
    private CompositionContainer container;
    private INetworkStatusProvider networkStatusProvider;

    [Import(typeof(IDownloadManager))]
    protected IDownloadManager DownloadManager
    {
        set { this.downloadManager = value; }
    }
    
    [Import("MainWindow", typeof(Window))]
    protected Window MainWindow
    {
        set { this.win = value; }
    }
    
    [Import(typeof(CompositionContainer))]
    protected CompositionContainer Container
    {
        set { this.container = value; }
    }

    [Import(typeof(INetworkStatusProvider))]
    protected INetworkStatusProvider NetworkStatusProvider
    {
        set { this.networkStatusProvider = value; }
    }

    protected override bool OnCanExecute(object parameter)
    {
        // Any status other than Online disables the command, even when books are selected.
        if (this.networkStatusProvider.NetworkStatus != NetworkStatus.Online)
        {
            return false;
        }

        // A parameter that is not an ICollection, or is empty, disables the command; OfType drops
        // items that are not BookInfo, so a collection holding only other types also gives false.
        ICollection books = parameter as ICollection;
        if (books != null && books.Count > 0)
        {
            return (from bi in books.OfType<BookInfo>()
                    where !String.IsNullOrEmpty(bi.FilePath)
                    select bi).Any();
        }

        return false;
    }

    protected override void OnExecute(object parameter)
    {
        ICollection books = parameter as ICollection;
        if (books != null && books.Count > 0)
        {
            // Capacity is the raw count, which can exceed the filtered count when items lack a
            // path or are not BookInfo.
            List<BookInfo> filtered = new List<BookInfo>(books.Count);
            filtered.AddRange((from bi in books.OfType<BookInfo>()
                               where !String.IsNullOrEmpty(bi.FilePath)
                               select bi));

            if (filtered.Count > 0)
            {
                // Only this call creates the token; each later book is passed the same token,
                // which is the one handed to the dialog, so all books show up under one status
                // window.
                IDownloadToken token = this.downloadManager.Download(filtered.First());
                foreach (BookInfo book in filtered.Skip(1))
                {
                    this.downloadManager.Download(token, book);
                }
                DownloadStatusDialog dlg = new DownloadStatusDialog();
                // The dialog is composed through the container before use so its own imports are
                // filled; Show is not modal, so OnExecute returns without waiting for the dialog.
                CompositionBatch batch = new CompositionBatch();
                batch.AddPart(dlg);
                container.Compose(batch);

                dlg.AllowDialogCancellation = true;
                dlg.Owner = this.win;
                dlg.DownloadToken = token;
                dlg.Show();
            }
        }
    }
}
