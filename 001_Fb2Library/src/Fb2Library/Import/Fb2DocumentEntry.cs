/*
 * Tracks one imported document's file details (name, date, size, error text, backup name and book
 * id) alongside the ImportEntry it was created for. The constructor requires that entry and keeps
 * it for the object's lifetime. Only Status raises change notifications, and setting it also
 * pushes the same value into the wrapped entry, so that entry fires its own Status events too. The
 * other setters just store values, so bindings on them are not refreshed when they change.
 */
using System;
using System.ComponentModel;

namespace Fb2Library.Import
{
    public abstract class Fb2DocumentEntry : INotifyPropertyChanged, INotifyPropertyChanging
    {
        private readonly ImportEntry entry;
        private int? bookid;
        private ImportStatus status;
        private string filename;
        private DateTime? filedate;
        private long filesize;
        private string errorText;

        /// <summary>
        /// A null entry is rejected here, which lets Status and Entry use the field with no null
        /// checks.
        /// </summary>
        protected Fb2DocumentEntry(ImportEntry entry)
        {
            if (entry == null)
                throw new ArgumentNullException("entry");
            this.entry = entry;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;

        [System.ComponentModel.Localizable(false)]
        private void NotifyPropertyChanged(string propertyName)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the check and the call cannot leave a null to invoke.
            PropertyChangedEventHandler h = this.PropertyChanged;
            if (h != null)
                h(this, new PropertyChangedEventArgs(propertyName));
        }

        [System.ComponentModel.Localizable(false)]
        private void NotifyPropertyChanging(string propertyName)
        {
            PropertyChangingEventHandler h = this.PropertyChanging;
            if (h != null)
                h(this, new PropertyChangingEventArgs(propertyName));
        }

        public int? BookId
        {
            get { return bookid; }
            set { bookid = value; }
        }

        public ImportStatus Status
        {
            get { return status; }
            set
            {
                if (status != value)
                {
                    NotifyPropertyChanging("Status"); //NOTRANSLATE
                    status = value;
                    // This is written between the Changing and Changed notifications, so handlers
                    // of this object's Changed event already see the entry updated.
                    entry.Status = value;
                    NotifyPropertyChanged("Status"); //NOTRANSLATE
                }
            }
        }

        public virtual string DisplayTitle
        {
            get { return filename; }
        }

        public string FileName
        {
            get { return filename; }
            set { filename = value; }
        }

        public DateTime? FileDate
        {
            get { return filedate; }
            set { filedate = value; }
        }

        public long FileSize
        {
            get { return filesize; }
            set { filesize = value; }
        }

        public string ErrorText
        {
            get { return errorText; }
            set { errorText = value; }
        }

        private string backupFileName;
        public string BackupFileName
        {
            get { return backupFileName; }
            set { backupFileName = value; }
        }

        public ImportEntry Entry
        {
            get { return entry; }
        }
    }
}
