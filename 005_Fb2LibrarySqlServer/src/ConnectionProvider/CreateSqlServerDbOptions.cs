/*
 * Holds the options for creating a SQL Server database file: blob storage mode, storage folder and
 * a command that browses for the .mdf path. A mode change raises notifications for both the mode
 * and IsStorageFolderEnabled, which is true only in FileStream mode. The offered modes depend on
 * ConnectionSettings: both are listed when it is set, and only Blob when it is null.
 * OnPropertyChanged is overridden so that switching WorkMode to Wizard expands the options panel.
 * The browse command writes the chosen path and the overwrite confirmation back to the options
 * instance it was built with.
 */
namespace Fb2Library.SqlServer.ConnectionProvider {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Input;
    using Fb2Library.Commands;
    using Fb2Library.Dialogs;
    using Fb2Library.ViewModels;

    /// <summary>
    /// Defines options for creating Sql Server Database.
    /// </summary>
    public class CreateSqlServerDbOptions : CreateDbOptions {
        private readonly ICommand selectFileCommand;
        /// <summary>
        /// Pairs each mode with its display text; BlobStorageModes returns these KeyValuePair items
        /// rather than bare enum values.
        /// </summary>
        private readonly Dictionary<BlobStorageMode, string> modes = new Dictionary<BlobStorageMode, string> {
            { BlobStorageMode.Blob, "Blob" },
            { BlobStorageMode.FileStream, "FileStream" }
        };

        private BlobStorageMode blobStorageMode;
        private string storageFolder;

        /// <summary>
        /// Initializes a new instance of the CreateSqlServerDbOptions class.
        /// </summary>
        public CreateSqlServerDbOptions() {
            // The command keeps a reference to this instance so it can set FileName and
            // IsOverwriteConfirmed after the dialog closes.
            this.selectFileCommand = new BrowseForFileCommand(this);
        }

        /// <summary>
        /// Gets the command which is invoked for browsing the Sql Server database file.
        /// </summary>
        public override ICommand SelectFileCommand {
            get { return this.selectFileCommand; }
        }

        /// <summary>
        /// Gets or sets the blob storage mode.
        /// </summary>
        public BlobStorageMode BlobStorageMode {
            get {
                return this.blobStorageMode;
            }

            set {
                if (this.blobStorageMode != value) {
                    this.blobStorageMode = value;
                    this.OnPropertyChanged("BlobStorageMode");
                    // IsStorageFolderEnabled is derived from the mode, so bindings on it would go
                    // stale without this second notification.
                    this.OnPropertyChanged("IsStorageFolderEnabled");
                }
            }
        }

        /// <summary>
        /// Gets the available blob storage modes.
        /// </summary>
        public System.Collections.IEnumerable BlobStorageModes {
            get {
                if (this.ConnectionSettings != null) {
                    // Items are ordered by the enum value of the key, not by their display text.
                    return this.modes.AsEnumerable().OrderBy(x => x.Key);
                } else {
                    // With no connection settings, FileStream is left out and only the Blob pair
                    // is offered.
                    return this.modes.Where(x => x.Key == BlobStorageMode.Blob).OrderBy(x => x.Key);
                }
            }
        }

        /// <summary>
        /// Gets or sets the full path to the folder where blob storage is located.
        /// </summary>
        public string StorageFolder {
            get {
                return this.storageFolder;
            }

            set {
                if (this.storageFolder != value) {
                    this.storageFolder = value;
                    this.OnPropertyChanged("StorageFolder");
                }
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether storage folder should be enabled.
        /// </summary>
        public bool IsStorageFolderEnabled {
            get { return this.blobStorageMode == BlobStorageMode.FileStream; }
        }

        /// <summary>
        /// Provides derived classes an opportunity to handle changes to the Value property.
        /// </summary>
        /// <param name="propertyName">Name of property.</param>
        protected override void OnPropertyChanged(string propertyName) {
            // The base notification for WorkMode is raised before IsOptionsExpanded is changed.
            base.OnPropertyChanged(propertyName);
            switch (propertyName) {
                case "WorkMode":
                    this.OnWorkModeChanged();
                    break;
            }
        }

        private void OnWorkModeChanged() {
            // Only expands the panel; switching to any other mode leaves IsOptionsExpanded as it
            // was.
            if (this.WorkMode == Dialogs.CreateDbMode.Wizard) {
                this.IsOptionsExpanded = true;
            }
        }

        private class BrowseForFileCommand : CommandBase {
            private readonly CreateSqlServerDbOptions model;

            public BrowseForFileCommand(CreateSqlServerDbOptions model) {
                this.model = model;
            }

            public override void Execute(object parameter) {
                VistaSaveFileDialog dlg = new VistaSaveFileDialog();
                dlg.Title = "Select file...";
                dlg.Filter = "All Files (*.*)|*.*";
                // The dialog itself asks before overwriting, so an accepted path counts as
                // confirmed and IsOverwriteConfirmed is set to true below.
                dlg.OverwritePrompt = true;
                dlg.CheckPathExists = true;
                dlg.DefaultExt = ".mdf";

                SHFILEINFO shinfo = new SHFILEINFO();
                // With SHGFI_USEFILEATTRIBUTES the shell looks up the type by extension alone, so
                // no file has to exist. A nonzero return means szTypeName was filled, and the
                // filter becomes "<type name> (*.mdf)|*.mdf|All Files (*.*)|*.*". On failure the
                // all-files filter stays.
                if (SHGetFileInfo(".mdf", 0, ref shinfo, Marshal.SizeOf(shinfo), SHGFI_USEFILEATTRIBUTES | SHGFI_TYPENAME) != IntPtr.Zero) {
                    dlg.Filter = string.Format("{0} ({1})|{1}|All Files (*.*)|*.*", shinfo.szTypeName, "*.mdf");
                }

                // ShowDialog returns a nullable bool; on cancel or close it is not true, and the
                // model is left unchanged.
                if (dlg.ShowDialog(Application.Current.MainWindow) == true) {
                    this.model.FileName = dlg.FileName;
                    this.model.IsOverwriteConfirmed = true;
                }
            }

            public override bool CanExecute(object parameter) {
                return true;
            }
        }

        //Struct used by SHGetFileInfo function
        [StructLayout(LayoutKind.Sequential)]
        private struct SHFILEINFO {
            /// <summary>
            /// Field order and the fixed buffer lengths of 260 and 80 characters must match the
            /// native structure, because Marshal.SizeOf passes its size to the call.
            /// </summary>
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        };

        /// <summary>
        /// No CharSet is given, so strings are marshalled with the default ANSI setting.
        /// </summary>
        [DllImport("shell32.dll")]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, int cbSizeFileInfo, uint uFlags);

        /// <summary>
        /// Combined with SHGFI_TYPENAME by bitwise OR, the two flags give 1040, which asks only for
        /// the type name of an extension.
        /// </summary>
        private const int SHGFI_USEFILEATTRIBUTES = 16;
        private const int SHGFI_TYPENAME = 1024;
    }
}
