/*
 * Holds editable storage-conversion settings (mount point, naming pattern and archiver type) and
 * notifies bindings as each changes.
 */
namespace Fb2Library.DatabaseTools.Models {
    class ConvertStorageViewModel: ViewModelBase {
        private string mountPoint;
        private string namingPattern;
        private ArchiverType archiverType;

		public string MountPoint {
			get { return mountPoint; }
			set {
				// Setters raise PropertyChanged only on a real change. Strings compare by value,
				// so assigning an equal string raises nothing.
				if (mountPoint != value) {
					mountPoint = value;
					NotifyPropertyChanged("MountPoint");
				}
			}
		}

		public string NamingPattern {
			get { return namingPattern; }
			set {
				if (namingPattern != value) {
					namingPattern = value;
					NotifyPropertyChanged("NamingPattern");
				}
			}
		}

        public ArchiverType ArchiverType {
            get { return archiverType; }
            set {
                if (archiverType != value) {
                    archiverType = value;
                    NotifyPropertyChanged("ArchiverType");
                }
            }
        }
    }
}
