using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using BLToolkit.Data;
using Fb2Library.Config;
using Fb2Library.Dialogs;
using Fb2Library.Entities;
using Fb2Library.ObjectModel;
using Fb2Library.Properties;
using Fb2Library.Services;
using VirtualFileSystem;

/// <summary>
/// The job's steps: each book is exported through the chosen IExportService to a file, the user's tool or the
/// shell verb is run on it, and a file the tool changed is offered back to the library once the main window is
/// active again.
/// </summary>
internal sealed partial class ArchiveScanCommand
{
    /// <summary>
    /// What was found on a book's file once its tool exited: changed (only for an entry that keeps changes), and
    /// whether the entry has the file deleted afterwards.
    /// </summary>
    [Flags]
    private enum ScanResult
    {
        None = 0,
        Changed = 1,
        DeleteOnExit = 2
    }

    private static void RemoveTempFile(ITempFile tempFile, ScanResult result)
    {
        if ((result & ScanResult.DeleteOnExit) != 0)
        {
            tempFile.Remove();
            try
            {
                File.Delete(tempFile.Filename);
            }
            catch (IOException)
            {
                // A file the tool still holds stays in the temp folder.
            }
        }
        else
        {
            tempFile.Release();
        }
    }

    private sealed partial class ConfirmationState
    {
        /// <summary>
        /// Asks whether the changed file goes back into the library, unless an earlier answer was kept.
        /// </summary>
        public bool Confirm()
        {
            if (this.Confirmations.ApplyExternalChanges == ShowConfirmationMode.AlwaysYes)
            {
                return true;
            }

            if (this.Confirmations.ApplyExternalChanges == ShowConfirmationMode.AlwaysNo)
            {
                return false;
            }

            var dialog = new TaskDialog();
            dialog.Title = this.BookInfo2.BookTitle;
            dialog.Header = Strings.BookInfoView_SaveChangesDialogHeader;
            dialog.Content = Strings.BookInfoView_SaveChangesDialogContent;
            dialog.ShowVerification = true;
            dialog.Verification = Strings.DontShowThisMessageAgain;
            dialog.Owner = this.Owner.mainWindow;
            dialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Exclamation);
            dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Yes));
            dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.No));
            dialog.Show();
            bool apply = dialog.Result.StandardButton == TaskDialogButtons.Yes;
            if (dialog.Result.IsVerified)
            {
                this.Confirmations.ApplyExternalChanges = apply ? ShowConfirmationMode.AlwaysYes : ShowConfirmationMode.AlwaysNo;
                this.Owner.configManager.SaveChanges();
            }

            return apply;
        }

        /// <summary>
        /// Stores the changed file as the book's content; the book's row keeps its metadata and gets a new date.
        /// </summary>
        public void Complete(Task<bool> confirmation)
        {
            if (!confirmation.Result)
            {
                return;
            }

            ArchiveScanCommand owner = this.Owner;
            IMimeType mimeType = string.IsNullOrEmpty(this.BookInfo2.Extension) ? null : owner.mimeDatabase.GetFileType(this.BookInfo2.Extension);
            IFictionBook metadata = owner.bookInfoService.GetBookMetadata(this.BookInfo2, mimeType);
            IFileObject file = owner.fileSystemManager.ResolveFile(this.TempFile2.Filename);
            try
            {
                using (var db = new DbManager(owner.connectionProvider.DataProvider, owner.connectionProvider.ConnectionString))
                using (Stream content = File.OpenRead(this.TempFile2.Filename))
                {
                    owner.bookInfoService.UpdateBookMetadata(db, this.BookInfo2, metadata, UpdateBookFields.UpdateDate, file.Name, content);
                }
            }
            finally
            {
                file.Close();
            }
        }
    }

    private sealed partial class DispatchState
    {
        /// <summary>
        /// Ends the nested loop of OnMainWindowActivated once the file was dealt with.
        /// </summary>
        public void OnTaskCompleted(Task task)
        {
            try
            {
                RemoveTempFile(this.Entry.Key.TempFile, this.Holder.Result);
                if (task.IsFaulted)
                {
                    this.Owner.ShowError(task.Exception);
                }
            }
            finally
            {
                this.Frame.Continue = false;
            }
        }
    }

    private sealed partial class ExportJob
    {
        /// <summary>
        /// Exports one book and starts its tool, then posts the next book of the queue, or completes the buffer
        /// after the last one.
        /// </summary>
        public void ExportBook(BookInfo book)
        {
            var bookContext = new BookExportContext();
            bookContext.Job = this;
            bookContext.Queue = this.BookQueue;
            bookContext.Context = this.Context;
            bookContext.Book = book;
            try
            {
                bookContext.Run();
            }
            catch (Exception ex)
            {
                Task.Factory.StartNew(error => this.Context.Owner.ShowError((Exception)error), ex, CancellationToken.None, TaskCreationOptions.None, this.UiScheduler);
            }
            finally
            {
                this.ProgressToken.Step(1);
                if (this.BookQueue.Books.Count > 0)
                {
                    this.BookBuffer.Post(this.BookQueue.Books.Dequeue());
                }
                else
                {
                    this.BookBuffer.Complete();
                }
            }
        }

        public void OnTaskCanceled(object sender, EventArgs e)
        {
            this.CancellationSource.Cancel();
        }

        public void OnBufferCompleted(Task task)
        {
            this.ProgressToken.TaskCanceled -= new EventHandler<EventArgs>(this.OnTaskCanceled);
            this.ProgressToken.EndTask();
        }

        internal sealed partial class BookExportContext
        {
            public void Run()
            {
                ArchiveScanCommand owner = this.Context.Owner;
                ExportActionElement entry = this.Context.MenuEntry;
                IMimeType mimeType = null;
                if (!string.IsNullOrEmpty(this.Book.Extension))
                {
                    mimeType = owner.mimeDatabase.GetFileType(this.Book.Extension);
                }

                if (mimeType == null)
                {
                    throw new InvalidOperationException();
                }

                // While the output folder is still the marker (no folder was asked for), the book goes to the
                // program's temp folder.
                string folder = this.Job.OutputFolder == StringTable.GetString(2004206721) ? owner.foldersManager.TempPath : this.Job.OutputFolder;
                string fileName = this.Job.NamingPattern != null
                    ? owner.nameCreationService.CreateFileName(this.Job.NamingPattern, new BookInfoAdapter(this.Book, owner.connectionProvider))
                    : this.Book.BookId.ToString(System.Globalization.CultureInfo.InvariantCulture);
                string path;
                using (Stream content = owner.provider.Storage.GetBookContent(this.Book))
                {
                    path = this.Job.Exporter.Export(content, mimeType, folder, fileName, false, 0);
                }

                var stage = new ExportProcessContext();
                stage.BookContext = this;
                stage.Job = this.Job;
                stage.Queue = this.Queue;
                stage.Context = this.Context;
                stage.TempFile3 = owner.tempFileManager.RegisterFile(path);
                var startInfo = new ProcessStartInfo();
                if (entry.UseShellExecute)
                {
                    startInfo.FileName = path;
                    startInfo.Verb = entry.Verb;
                    startInfo.UseShellExecute = true;
                }
                else
                {
                    string parameters = entry.Parameters;
                    if (!string.IsNullOrEmpty(parameters))
                    {
                        parameters = parameters.Replace(StringTable.GetString(2004206721), Path.GetDirectoryName(path));
                        parameters = parameters.Replace("%AbsFileName%", path);
                    }

                    startInfo.FileName = entry.Application;
                    startInfo.Arguments = parameters ?? string.Empty;
                    startInfo.WorkingDirectory = entry.WorkingDirectory ?? string.Empty;
                    startInfo.UseShellExecute = false;
                    startInfo.CreateNoWindow = entry.HideProcessWindow;
                }

                stage.Process = new Process();
                stage.Process.StartInfo = startInfo;
                // Without EnableRaisingEvents Exited never fires and the file is never looked at again.
                stage.Process.EnableRaisingEvents = true;
                stage.Process.Exited += new EventHandler(stage.OnProcessExited);
                stage.Process.Start();
            }
        }

        internal sealed partial class ExportProcessContext
        {
            /// <summary>
            /// A file the tool changed waits in pendingItems and the main window is brought to the front, where
            /// OnMainWindowActivated offers it back; any other file is let go at once.
            /// </summary>
            public void OnProcessExited(object sender, EventArgs e)
            {
                var step = new ConversionStepContext();
                step.Stage = this;
                step.Book = this.BookContext;
                step.Job = this.Job;
                step.Queue = this.Queue;
                step.Context = this.Context;
                step.Result = ScanResult.None;
                if (!this.Context.MenuEntry.IgnoreChanges && this.TempFile3.IsChanged)
                {
                    step.Result |= ScanResult.Changed;
                }

                if (this.Context.MenuEntry.DeleteOnExit)
                {
                    step.Result |= ScanResult.DeleteOnExit;
                }

                this.Process.Dispose();
                if ((step.Result & ScanResult.Changed) == 0)
                {
                    RemoveTempFile(this.TempFile3, step.Result);
                    return;
                }

                var conversion = new ConversionContext();
                conversion.Step = step;
                conversion.Stage = this;
                conversion.Book = this.BookContext;
                conversion.Job = this.Job;
                conversion.Queue = this.Queue;
                conversion.Context = this.Context;
                conversion.Key = new DownloadItem(this.TempFile3, this.BookContext.Book);
                Task.Factory.StartNew(new Action(conversion.Enqueue), CancellationToken.None, TaskCreationOptions.None, this.Job.UiScheduler);
            }

            internal sealed partial class ConversionContext
            {
                public void Enqueue()
                {
                    this.Context.Owner.pendingItems[this.Key] = this.Step.Result;
                    ActivateWindow(this.Job.WindowHandle);
                }
            }
        }
    }
}
