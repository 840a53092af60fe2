/*
 * Base class for view models that raise PropertyChanged by property name.
 */
using System.ComponentModel;

namespace Fb2Library.DatabaseTools.Models {
    public abstract class ViewModelBase : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void NotifyPropertyChanged(
            [Localizable(false)] string propertyName) {
            // Copying the delegate first means a handler removed after the null check cannot cause
            // a null call.
            var handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
