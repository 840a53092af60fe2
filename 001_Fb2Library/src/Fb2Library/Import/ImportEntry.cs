/*
 * Abstract base for one selectable item in an import list. It holds a check state and an
 * ImportStatus, and each raises PropertyChanging before and PropertyChanged after a real change.
 * Subclasses supply DisplayTitle and can raise the same events for their own properties through
 * the protected helpers.
 */
using System.ComponentModel;

namespace Fb2Library.Import
{
    public abstract class ImportEntry : INotifyPropertyChanged, INotifyPropertyChanging
    {
        private bool isChecked;
        private ImportStatus status;

        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        public abstract string DisplayTitle { get; }

        [System.ComponentModel.Localizable(false)]
        protected void NotifyPropertyChanging(string propertyName)
        {
            PropertyChangingEventHandler h = this.PropertyChanging;
            if (h != null)
                h(this, new PropertyChangingEventArgs(propertyName));
        }

        [System.ComponentModel.Localizable(false)]
        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler h = this.PropertyChanged;
            if (h != null)
                h(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                // Assigning the current value raises neither event, so repeated identical sets
                // from the UI do not reach listeners.
                if (isChecked != value)
                {
                    NotifyPropertyChanging("IsChecked"); //NOTRANSLATE
                    isChecked = value;
                    NotifyPropertyChanged("IsChecked"); //NOTRANSLATE
                }
            }
        }

        public ImportStatus Status
        {
            get { return status; }
            set
            {
                // Fb2DocumentEntry writes here whenever its own Status changes, so listeners on
                // this entry see those updates as well.
                if (status != value)
                {
                    NotifyPropertyChanging("Status"); //NOTRANSLATE
                    status = value;
                    NotifyPropertyChanged("Status"); //NOTRANSLATE
                }
            }
        }
    }
}
