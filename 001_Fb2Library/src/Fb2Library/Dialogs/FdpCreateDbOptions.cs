/*
 * Holds the options for creating a database: page size, forced writes, Unicode and schema version.
 * Every setter raises PropertyChanged only when the value actually changes. Choosing an older
 * schema turns Unicode off and forces a local collection. Changing the collection turns forced
 * writes off for Local and restores the saved value for Online.
 */
using System.Collections.Generic;
using Fb2Library.ViewModels;

namespace Fb2Library.Dialogs
{
    sealed class FdpCreateDbOptions : CreateDbOptions
    {
        int _PageSize;
        /// <summary>
        /// _ForceWrites2 is the value brought back when the collection becomes Online. The
        /// ForceWrites setter keeps it equal to _ForceWrites.
        /// </summary>
        bool _ForceWrites, _ForceWrites2, _IsUnicode;
        string _SchemaVersion;
        readonly List<int> _PageSizes;
        readonly List<string> _Schemas;

        // The schema versions LegacyDatabaseFactory builds: 0.1, 1.0 and 1.2.1 (the last is Unicode).
        public const string SchemaVersion30 = "0.1";
        public const string SchemaVersion40Legacy = "1.0";
        public const string SchemaVersion40 = "1.2.1";
        /// <summary>
        /// These aliases give "0.1" and "1.2.1" for the case labels in SchemaVersion.
        /// </summary>
        const string SchemaVersion_1_5 = SchemaVersion30;
        const string SchemaVersion_2_0 = SchemaVersion40;

        public FdpCreateDbOptions()
        {
            // The page size choices are 4096, 8192 and 16384 bytes, with 8192 as the default.
            _PageSizes = new List<int> { 4096, 8192, 16384 };
            _Schemas = new List<string> { SchemaVersion30, SchemaVersion40Legacy, SchemaVersion40 };
            _PageSize = 8192;
            _ForceWrites = _ForceWrites2 = true;
            _SchemaVersion = SchemaVersion40;
            _IsUnicode = true;
        }

        public IEnumerable<int> PageSizes { get { return _PageSizes; } }

        public IEnumerable<string> Schemas { get { return _Schemas; } }

        public int PageSize
        {
            get { return _PageSize; }
            set
            {
                if (_PageSize != value)
                {
                    _PageSize = value;
                    OnPropertyChanged("PageSize");
                }
            }
        }

        public bool ForceWrites
        {
            get { return _ForceWrites; }
            set
            {
                if (_ForceWrites != value)
                {
                    _ForceWrites = value;
                    // Keeping the saved copy in step means a later switch back to Online restores
                    // what the user last chose.
                    _ForceWrites2 = value;
                    OnPropertyChanged("ForceWrites");
                }
            }
        }

        public bool IsUnicode
        {
            get { return _IsUnicode; }
            set
            {
                if (_IsUnicode != value)
                {
                    _IsUnicode = value;
                    OnPropertyChanged("IsUnicode");
                }
            }
        }

        public string SchemaVersion
        {
            get { return _SchemaVersion; }
            set
            {
                if (_SchemaVersion != value)
                {
                    _SchemaVersion = value;
                    // "1.0" and "0.1" turn Unicode off and set LocalCollection. "1.2.1" only turns
                    // Unicode on and leaves Collection alone, so the Online case of
                    // OnCollectionChanged can set it without looping. Any other string changes
                    // only the version. The IsUnicode notification is raised before the
                    // SchemaVersion one.
                    switch (_SchemaVersion)
                    {
                        case "1.0":
                        case SchemaVersion_1_5:
                            IsUnicode = false;
                            Collection = Fb2Library.ViewModels.BookCollection.LocalCollection;
                            break;

                        case SchemaVersion_2_0:
                            IsUnicode = true;
                            break;
                    }
                    OnPropertyChanged("SchemaVersion");
                }
            }
        }

        /// <summary>
        /// The backing fields are written directly so the ForceWrites setter does not overwrite the
        /// saved copy. Local saves the current value and turns it off, and Online restores it and
        /// takes schema 2.0, as the older schemas are local only. A null collection or any other
        /// type changes nothing.
        /// </summary>
        protected override void OnCollectionChanged()
        {
            if (Collection != null)
            {
                switch (Collection.CollectionType)
                {
                    case Fb2Library.ViewModels.CollectionType.Online:
                        SchemaVersion = SchemaVersion_2_0;
                        // For example, ForceWrites true and a switch to Local saves true and turns
                        // it off; switching back to Online sets it true again.
                        _ForceWrites = _ForceWrites2;
                        OnPropertyChanged("ForceWrites");
                        break;
                    
                    case Fb2Library.ViewModels.CollectionType.Local:
                        _ForceWrites2 = ForceWrites;
                        _ForceWrites = false;
                        OnPropertyChanged("ForceWrites");
                        break;
                }
            }
        }
    }
}
