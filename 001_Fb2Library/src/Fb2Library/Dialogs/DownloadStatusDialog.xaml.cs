/*
 * Shows the progress of one download token in a task dialog and mirrors that progress on the owner
 * window's taskbar button. Assigning DownloadToken subscribes the dialog to the token's
 * TaskCompleted event and to its PropertyChanged notifications, which arrive through a weak
 * listener. OnShown starts the download and swaps the owner's TaskbarItemInfo for this dialog's
 * own item. OnClosed cancels the download when the result is Cancel or Abort, and puts the saved
 * item back. The manager import must be satisfied before the dialog is shown, because OnShown and
 * OnClosed call it without a null check.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Media;
using Fb2Library.Services;
using Fb2Library.Properties;

namespace Fb2Library.Dialogs
{
    public partial class DownloadStatusDialog : IWeakEventListener
    {
        /// <summary>
        /// Set only through the imported DownloadManager setter.
        /// </summary>
        IDownloadManager _DownloadManager;
        /// <summary>
        /// Holds the owner's taskbar item from OnShown until OnClosed restores it; null when the
        /// owner had none.
        /// </summary>
        System.Windows.Shell.TaskbarItemInfo _WindowTaskbarItem;
        /// <summary>
        /// Progress and error state are written here, and the owner displays it only while the
        /// dialog is open.
        /// </summary>
        readonly System.Windows.Shell.TaskbarItemInfo _TaskItem;

        public DownloadStatusDialog()
        {
            InitializeComponent();

            // This is the only button added here, so the first-button loop in
            // DownloadToken_OnCompleted relabels this Cancel button.
            Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));
            _TaskItem = new System.Windows.Shell.TaskbarItemInfo();
            ExpansionButtonContent = Strings.DownloadStatusDialog_DetailsButtonContent;
        }

        public static readonly DependencyProperty DownloadTokenProperty = DependencyProperty.Register("DownloadToken", typeof(IDownloadToken), typeof(DownloadStatusDialog), new UIPropertyMetadata(null, DownloadTokenProperty_Changed));

        [Import(typeof(IDownloadManager))]
        protected IDownloadManager DownloadManager
        {
            set { _DownloadManager = value; }
        }

        public IDownloadToken DownloadToken
        {
            get { return (IDownloadToken)GetValue(DownloadTokenProperty); }
            set { SetValue(DownloadTokenProperty, value); }
        }

        //определяет, закрывать ли диалог или отображать ошибку при возникновении ошибки при скачивании
        public bool AutoCloseOnError { get; set; }

        static void DownloadTokenProperty_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var dlg = sender as DownloadStatusDialog;
            if (dlg != null)
                dlg.DownloadTokenProperty_Changed(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Unhooks the old token before hooking the new one, so a replaced token can no longer
        /// close or update the dialog. For example, TotalSize 200 and Remaining 50 give done 150
        /// and a taskbar value of 0.75; TotalSize 0 gives NaN.
        /// </summary>
        void DownloadTokenProperty_Changed(object oldValue, object newValue)
        {
            var oldToken = oldValue as IDownloadToken;
            if (oldToken != null)
                oldToken.TaskCompleted -= this.DownloadToken_OnCompleted;

            var oldViewModel = oldValue as INotifyPropertyChanged;
            if (oldViewModel != null)
                PropertyChangedEventManager.RemoveListener(oldViewModel, this, string.Empty);

            var token = newValue as IDownloadToken;
            if (token != null)
            {
                token.TaskCompleted += this.DownloadToken_OnCompleted;

                var done = token.TotalSize - token.Remaining;
                var all = token.TotalSize;
                _TaskItem.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;
                _TaskItem.ProgressValue = all > 0 ? (double)done / all : double.NaN;
            }
            var viewModel = newValue as INotifyPropertyChanged;
            if (viewModel != null)
                PropertyChangedEventManager.AddListener(viewModel, this, string.Empty);

            // The ProgressBar bindings read TotalSize and Progress from here. A value that
            // is not a token leaves DataContext null.
            DataContext = token;
        }

        /// <summary>
        /// PropertyChangedEventManager is the only manager this class registers with, which makes
        /// the cast safe. The method returns true for every call, and senders that are not tokens
        /// are ignored.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            var token = sender as IDownloadToken;
            if (token == null)
                return true;

            var args = (PropertyChangedEventArgs)e;
            switch (args.PropertyName)
            {
                case "DownloadedSize":
                case "Remaining":
                    // Marshals the update onto the thread that owns _TaskItem and blocks until it
                    // has run, recomputing the fraction from the token's current values.
                    _TaskItem.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.DataBind, new Action(() =>
                    {
                        var done = token.TotalSize - token.Remaining;
                        var all = token.TotalSize;
                        _TaskItem.ProgressValue = all > 0 ? (double)done / all : double.NaN;
                    }));
                    break;
            }
            return true;
        }

        /// <summary>
        /// Reads DownloadToken rather than sender and unsubscribes first, so the handler runs once
        /// per token.
        /// </summary>
        void DownloadToken_OnCompleted(object sender, EventArgs e)
        {
            var token = this.DownloadToken;
            token.TaskCompleted -= this.DownloadToken_OnCompleted;

            // With AutoCloseOnError off, a failed download keeps the dialog open and shows the
            // error. Success, or an error with the flag on, closes it.
            if (AutoCloseOnError == false)
            {
                if (token.HasError)
                {
                    System.Media.SystemSounds.Hand.Play();

                    ProgressIndicator.IsIndeterminate = true;
                    ProgressIndicator.Background = new SolidColorBrush(Colors.Red);
                    ProgressIndicator.Foreground = new SolidColorBrush(Colors.Red);
                    // The break restricts the relabel to the first button.
                    foreach (TaskDialogButtonData button in Buttons)
                    {
                        button.Header = Strings.DownloadStatusDialog_CancelButtonContent_OnError;
                        break;
                    }
                    _TaskItem.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Error;
                    return;
                }
            }
            Close();
        }

        protected override void OnShown()
        {
            //Начинаем скачивание только после отображения всплывающего окна
            if (DownloadToken != null)
                _DownloadManager.BeginDownload(this.DownloadToken);

            // If Owner is null or is not hosted in a window, the taskbar is left untouched.
            System.Windows.Window owner = null;
            if (base.Owner != null) owner = System.Windows.Window.GetWindow(base.Owner);

            if (owner != null)
            {
                _WindowTaskbarItem = owner.TaskbarItemInfo;
                owner.TaskbarItemInfo = _TaskItem;
            };
        }

        protected override void OnClosed()
        {
            // Any other result skips CancelDownload. The token passed may be null if none was set.
            var result = Result.StandardButton;
            if (result == TaskDialogButtons.Cancel || result == TaskDialogButtons.Abort)
            {
                _DownloadManager.CancelDownload(this.DownloadToken);
            }

            System.Windows.Window owner = null;
            if (base.Owner != null) owner = System.Windows.Window.GetWindow(base.Owner);

            if (owner != null)
            {
                // Both branches leave the owner with its previous item, or none. Clearing the
                // saved item prevents a second close from restoring it again.
                if (_WindowTaskbarItem != null)
                {
                    owner.TaskbarItemInfo = _WindowTaskbarItem;
                    _WindowTaskbarItem = null;
                }
                else
                {
                    owner.TaskbarItemInfo = null;
                }
            };
        }
    }
}
