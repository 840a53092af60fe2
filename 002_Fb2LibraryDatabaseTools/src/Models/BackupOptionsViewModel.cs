namespace Fb2Library.DatabaseTools.Models
{
    public class BackupOptionsViewModel : AbstractOptionsViewModel
    {
        private bool ignoreChecksums;
        private bool ignoreLimboTransactions;
        private bool garbageCollection;

        public BackupOptionsViewModel()
        {
            // Set through the field, not the property, so no change notification is raised during
            // construction; garbage collection is on by default.
            this.garbageCollection = true;
        }

        /// <summary>
        /// Gets or sets a value indicating whether checksums should be ignored.
        /// </summary>
        public bool IgnoreChecksums
        {
            get
            {
                return ignoreChecksums;
            }
            set
            {
                // Skipping equal values keeps bindings from receiving redundant change events when
                // the screen writes back the same value.
                if (ignoreChecksums != value)
                {
                    ignoreChecksums = value;
                    // The string must equal the property name, or bound controls will not refresh.
                    NotifyPropertyChanged("IgnoreChecksums");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether limbo transactions should be ignored.
        /// </summary>
        public bool IgnoreLimboTransactions
        {
            get
            {
                return ignoreLimboTransactions;
            }
            set
            {
                if (ignoreLimboTransactions != value)
                {
                    ignoreLimboTransactions = value;
                    NotifyPropertyChanged("IgnoreLimboTransactions");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a garbage collection should be performed on the database.
        /// </summary>
        public bool GarbageCollection
        {
            get
            {
                return garbageCollection;
            }
            set
            {
                if (garbageCollection != value)
                {
                    garbageCollection = value;
                    NotifyPropertyChanged("GarbageCollection");
                }
            }
        }
    }
}
